using ZenriNix.Services;

namespace ZenriNix;

/// <summary>The access-rule check lines that one console switch prints.</summary>
public static class Listing
{
    public static IReadOnlyList<string> VerifyLogic() => TierAccessVerification.RunAll();
}

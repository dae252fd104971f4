using ZenriNix.Services;

namespace ZenriNix;

/// <summary>Runs the access-rule checks and judges their lines.</summary>
public static class Validator
{
    public static IReadOnlyList<string> Evaluate() => TierAccessVerification.RunAll();

    /// <summary>True only when no line is a failure.</summary>
    public static bool Evaluate(IReadOnlyList<string> lines)
        => !lines.Any(line => line.StartsWith("FAIL:", StringComparison.Ordinal));
}

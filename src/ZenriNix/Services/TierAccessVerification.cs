/*
 * Runs a fixed sequence of access-rule checks against TierAccessService and returns one line per
 * check, prefixed PASS or FAIL. Each scenario builds a DiscordAuthService whose session carries
 * exactly the role ids under test. It then checks bundle scope, access to sample tweak file names,
 * and the active tier list. A failed check is only recorded, so every later check still runs.
 */
using ZenriNix.Infrastructure;
using ZenriNix.Models;

namespace ZenriNix.Services;

/// <summary>
/// Standalone access-rule checks.
/// </summary>
public static class TierAccessVerification
{
    public static IReadOnlyList<string> RunAll()
    {
        var results = new List<string>();
        // Both helpers append to the shared results list, which keeps the lines in run order.
        void Pass(string name) => results.Add($"PASS: {name}");
        void Fail(string name, string detail) => results.Add($"FAIL: {name} — {detail}");

        // Missing configuration is recorded as a failure, and the remaining checks still run.
        if (!ZenriNix.Infrastructure.DiscordAuthConfig.IsConfigured)
        {
            Fail("Discord config", "ClientId/GuildId not loaded");
        }
        else
        {
            Pass($"Discord config (client={DiscordAuthConfig.ClientId}, guild={DiscordAuthConfig.GuildId})");
        }

        var guest = new DiscordAuthService();
        if (!TierAccessService.IsAuthenticated(guest))
            Pass("Unauthenticated session (expected)");
        else
            Fail("Unauthenticated", "Expected no session");

        // The guest should reach "Casual Game Mode.reg" because free tweaks are decided before any
        // session check.
        if (TierAccessService.CanAccessTweak(guest, "Casual Game Mode.reg"))
            Pass("Free tweaks available without sign-in");
        else
            Fail("Free access", "Casual tweak blocked for guest");

        // "Comp Network.bat" matches Ping Reducer and carries the Comp marker, and a guest
        // satisfies neither.
        if (!TierAccessService.CanAccessTweak(guest, "Comp Network.bat"))
            Pass("Advanced tweaks blocked without sign-in");
        else
            Fail("Advanced gate", "Comp tweak should be blocked for guest");

        // With no arguments, the session gets an empty role set, leaving only the free tier.
        var baseOnly = CreateAuthWithRoles();
        if (!TierAccessService.CanAccessTweak(baseOnly, "Comp Network.bat"))
            Pass("Base-only user cannot access Advanced tweaks");
        else
            Fail("Advanced gate", "Comp tweak should be blocked");
        // "Pro Gpu.REG" matches FPS Boost and carries the Pro marker. Without either role, the Pro
        // check refuses it.
        if (!TierAccessService.CanAccessTweak(baseOnly, "Pro Gpu.REG"))
            Pass("Base-only user cannot access Ultimate tweaks");
        else
            Fail("Ultimate gate", "Pro tweak should be blocked for Base");

        var advOnly = CreateAuthWithRoles(DiscordAuthConfig.AdvancedRoleId);
        if (TierAccessService.HasAdvancedBundle(advOnly) && !TierAccessService.HasUltimateBundle(advOnly))
            Pass("Advanced role grants Advanced bundle only");
        else
            Fail("Advanced bundle scope", "Advanced should not include Ultimate bundle");
        if (TierAccessService.CanAccessTweak(advOnly, "Comp Network.bat")
            && !TierAccessService.CanAccessTweak(advOnly, "Pro Gpu.REG"))
            Pass("Advanced unlocks Competitive tweaks, not Ultimate");
        else
            Fail("Advanced access", "Advanced comp/pro gate wrong");

        // Ultimate must imply Advanced, but, as the FpsBoost check below confirms, not the product
        // tiers.
        var ultimateOnly = CreateAuthWithRoles(DiscordAuthConfig.UltimateRoleId);
        if (TierAccessService.HasAdvancedBundle(ultimateOnly) && TierAccessService.HasUltimateBundle(ultimateOnly))
            Pass("Ultimate role grants Advanced and Ultimate bundles");
        else
            Fail("Ultimate bundle scope", "Ultimate should include Advanced + Ultimate");
        if (TierAccessService.CanAccessTweak(ultimateOnly, "Pro Gpu.REG")
            && TierAccessService.CanAccessTweak(ultimateOnly, "Comp Network.bat"))
            Pass("Ultimate unlocks Competitive and Pro bundle tweaks");
        else
            Fail("Ultimate access", "Ultimate comp/pro gate wrong");
        if (!TierAccessService.HasTier(ultimateOnly, ProductTier.FpsBoost))
            Pass("Ultimate alone does not grant FPS Boost product tier");
        else
            Fail("Ultimate product scope", "Ultimate should not auto-grant product roles");

        // All-in-One must unlock each of the five product tiers through the short-circuit in
        // HasTier.
        var allInOne = CreateAuthWithRoles(DiscordAuthConfig.AllInOneRoleId);
        if (TierAccessService.HasAllInOneBundle(allInOne)
            && TierAccessService.HasTier(allInOne, ProductTier.FpsBoost)
            && TierAccessService.HasTier(allInOne, ProductTier.PingReducer)
            && TierAccessService.HasTier(allInOne, ProductTier.LowDelay)
            && TierAccessService.HasTier(allInOne, ProductTier.KbmOverclock)
            && TierAccessService.HasTier(allInOne, ProductTier.ControllerOverclock))
            Pass("All-in-One grants Advanced, Ultimate, and all product tiers");
        else
            Fail("All-in-One scope", "All-in-One should unlock every tier");

        // The product-role step in CanAccessTweak lets an FPS Boost holder use "Pro Gpu.REG"
        // without the Ultimate bundle.
        var fpsOnly = CreateAuthWithRoles(DiscordAuthConfig.FpsBoostRoleId);
        if (TierAccessService.CanAccessTweak(fpsOnly, "Pro Gpu.REG"))
            Pass("FPS Boost role unlocks GPU product tweaks");
        else
            Fail("FPS Boost", "GPU tweak blocked");
        // "Comp Windows Boost.reg" matches no product keyword, so only Advanced-level access opens
        // it.
        if (!TierAccessService.CanAccessTweak(fpsOnly, "Comp Windows Boost.reg"))
            Pass("FPS Boost alone does not unlock Advanced bundle");
        else
            Fail("FPS Boost bundle", "Should not grant Advanced bundle");

        var pingOnly = CreateAuthWithRoles(DiscordAuthConfig.PingReducerRoleId);
        if (!TierAccessService.CanAccessTweak(pingOnly, "Comp Windows Boost.reg"))
            Pass("Ping Reducer alone does not unlock Advanced bundle");
        else
            Fail("Ping Reducer bundle", "Should not grant Advanced comp tweaks");
        // The Ping Reducer role does not match the GPU tweak, so the user falls through to the Pro
        // check and is refused.
        if (!TierAccessService.CanAccessTweak(pingOnly, "Pro Gpu.REG"))
            Pass("Ping Reducer alone does not unlock unrelated product tweaks");
        else
            Fail("Product gate", "Pro GPU should be blocked for Ping-only user");

        // Expected list for an Ultimate-only user: Base, Advanced, Ultimate. The failure text
        // prints the actual list.
        var active = TierAccessService.GetActiveTiers(ultimateOnly);
        if (active.Contains(ProductTier.Base)
            && active.Contains(ProductTier.Advanced)
            && active.Contains(ProductTier.Ultimate)
            && !active.Contains(ProductTier.FpsBoost))
            Pass("Ultimate active tiers: Free, Advanced, Ultimate");
        else
            Fail("Active tiers", $"Unexpected ultimate tier list: {string.Join(", ", active)}");

        return results;
    }

    /// <summary>
    /// Fills in the session's access token, refresh token, an expiry one hour ahead and the user
    /// fields. RoleIds is set to exactly the given ids, in a set that compares them ordinally.
    /// </summary>
    private static DiscordAuthService CreateAuthWithRoles(params string[] roleIds)
    {
        var auth = new DiscordAuthService();
        auth.Session.AccessToken = "test-token";
        auth.Session.RefreshToken = "test-refresh";
        auth.Session.AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddHours(1);
        auth.Session.UserId = "test-user";
        auth.Session.Username = "testuser";
        auth.Session.RoleIds = new HashSet<string>(roleIds, StringComparer.Ordinal);
        return auth;
    }
}

/*
 * Pins down the access rules by building DiscordAuthService objects directly: a new one is a guest
 * and SignedIn adds an hour-long token with the given role ids. Tweak names carry free markers,
 * "Comp" and "Pro" markers and product keywords, and the tests fix which of these decides when
 * several apply. They also fix the wording of denial messages and the tier set each role yields.
 */
using ZenriNix.Infrastructure;
using ZenriNix.Models;
using ZenriNix.Services;

namespace ZenriNix.Tests;

/// <summary>The access rules that the main window and the self-checks rest on.</summary>
public class TierAccessServiceTests
{
    /// <summary>
    /// Fills the session by hand without any network call; these tests treat a token with a future
    /// expiry as signed in.
    /// </summary>
    private static DiscordAuthService SignedIn(params string[] roleIds)
    {
        var auth = new DiscordAuthService();
        auth.Session.AccessToken = "token";
        auth.Session.AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddHours(1);
        auth.Session.RoleIds = new HashSet<string>(roleIds, StringComparer.Ordinal);
        return auth;
    }

    [Fact]
    public void Free_markers_open_a_tweak_to_guests_unless_a_comp_or_pro_marker_is_present()
    {
        var guest = new DiscordAuthService();

        // Three different free forms open to guests: a Casual resource path, a name with "( Safe
        // To Run )" and a Cloudflare DNS name.
        Assert.True(TierAccessService.CanAccessTweak(guest, "ZenriNix.Tweaks.Casual.Casual Mouse Queue.reg"));
        Assert.True(TierAccessService.CanAccessTweak(guest, "Delete Temp Files ( Safe To Run ).bat"));
        Assert.True(TierAccessService.CanAccessTweak(guest, "Network Cloudflare DNS.bat"));
        // "Casual" alongside "Comp" is not free, so a gate marker outweighs a free marker.
        Assert.False(TierAccessService.IsFreeTierTweak("Casual Comp Mix.reg"));
        Assert.False(TierAccessService.CanAccessTweak(guest, "Ultimate Performance.BAT"));
        // A name with no marker and no product keyword is closed to guests.
        Assert.False(TierAccessService.CanAccessTweak(guest, "Plain Tweak.reg"));
    }

    [Fact]
    public void Pro_gate_wins_over_comp_gate_and_unmarked_names_follow_product_keywords()
    {
        var advanced = SignedIn(DiscordAuthConfig.AdvancedRoleId);

        Assert.True(TierAccessService.CanAccessTweak(advanced, "ZenriNix.Tweaks.Competitive.Comp Memory Cache.reg"));
        // With both "Comp" and "Pro" present the Pro gate applies, so Advanced is refused while
        // All-in-One below passes.
        Assert.False(TierAccessService.CanAccessTweak(advanced, "Comp Pro Mix.reg"));
        Assert.False(TierAccessService.CanAccessTweak(advanced, "Ultimate Performance.BAT"));
        Assert.True(TierAccessService.CanAccessTweak(SignedIn(DiscordAuthConfig.AllInOneRoleId), "Comp Pro Mix.reg"));
        // An unmarked name opens to Advanced, but "Mouse Queue" matches a product (the KBM role
        // opens it below), so Advanced alone does not.
        Assert.True(TierAccessService.CanAccessTweak(advanced, "Plain Tweak.reg"));
        Assert.False(TierAccessService.CanAccessTweak(advanced, "Mouse Queue.reg"));
    }

    [Fact]
    public void A_product_role_unlocks_its_matching_tweaks_only()
    {
        var kbm = SignedIn(DiscordAuthConfig.KbmOverclockRoleId);
        var lowDelay = SignedIn(DiscordAuthConfig.LowDelayRoleId);

        // For product roles the product keywords decide rather than the Comp or Pro marker: KBM
        // opens a Pro power-settings name yet not "Comp Cpu Boost", which Low Delay opens.
        Assert.True(TierAccessService.CanAccessTweak(kbm, "Pro Hidden Power Settings.bat"));
        Assert.True(TierAccessService.CanAccessTweak(kbm, "Mouse Queue.reg"));
        Assert.False(TierAccessService.CanAccessTweak(kbm, "Comp Cpu Boost.reg"));
        Assert.True(TierAccessService.CanAccessTweak(lowDelay, "Comp Cpu Boost.reg"));
        // A numbered prefix such as "1. " still matches the controller product.
        Assert.True(TierAccessService.CanAccessTweak(SignedIn(DiscordAuthConfig.ControllerOverclockRoleId), "1. Pro Peripherals.reg"));
        // Advanced does not satisfy a Pro-marked name that matches a product.
        Assert.False(TierAccessService.CanAccessTweak(SignedIn(DiscordAuthConfig.AdvancedRoleId), "Pro Cpu.reg"));
    }

    [Fact]
    public void Denial_messages_name_the_matching_products_then_the_bundle()
    {
        // A name matching products lists them in order, then the All-in-One bundle; "Network
        // Latency" matches both Ping Reducer and Low Delay.
        Assert.Equal(
            "This feature requires the Ping Reducer, Low Delay Discord role, or All-in-One for all product tiers.",
            TierAccessService.GetAccessDeniedMessage("Network Latency.bat"));
        Assert.Equal("This feature requires the Ultimate or All-in-One tier.", TierAccessService.GetAccessDeniedMessage("Pro Windows.reg"));
        Assert.Equal("This feature requires the Advanced, Ultimate, or All-in-One tier.", TierAccessService.GetAccessDeniedMessage("Comp Windows Boost.reg"));
        // An unmarked name gets the sign-in prompt rather than a tier list.
        Assert.Equal("Sign in with Discord to unlock Advanced, Ultimate, and product tiers.", TierAccessService.GetAccessDeniedMessage("Plain Tweak.reg"));
    }

    [Fact]
    public void Each_role_grants_its_tiers()
    {
        // A guest has no active tiers, yet HasTier still reports Base, so Base never needs a
        // sign-in.
        Assert.Empty(TierAccessService.GetActiveTiers(new DiscordAuthService()));
        Assert.True(TierAccessService.HasTier(new DiscordAuthService(), ProductTier.Base));
        Assert.Equal(TierAccessService.AllTiers, TierAccessService.GetActiveTiers(SignedIn(DiscordAuthConfig.AllInOneRoleId)));
        Assert.Equal([ProductTier.Base, ProductTier.Advanced], TierAccessService.GetActiveTiers(SignedIn(DiscordAuthConfig.AdvancedRoleId)));
        // Roles given as Low Delay then FPS Boost come back as FpsBoost then LowDelay, so the tier
        // order does not follow the order of the roles.
        Assert.Equal([ProductTier.Base, ProductTier.FpsBoost, ProductTier.LowDelay],
            TierAccessService.GetActiveTiers(SignedIn(DiscordAuthConfig.LowDelayRoleId, DiscordAuthConfig.FpsBoostRoleId)));
        // Ultimate does not imply the All-in-One tier.
        Assert.False(TierAccessService.HasTier(SignedIn(DiscordAuthConfig.UltimateRoleId), ProductTier.AllInOne));

        var expired = SignedIn(DiscordAuthConfig.AllInOneRoleId);
        // Once the token has expired no tier is granted, not even with the All-in-One role.
        expired.Session.AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddMinutes(-1);
        Assert.False(TierAccessService.HasTier(expired, ProductTier.Advanced));
    }
}

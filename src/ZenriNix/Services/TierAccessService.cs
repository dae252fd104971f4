/*
 * Decides which Discord-role tiers a user holds and whether a tweak, named by a free-text
 * reference such as a file name, may be used. Role checks call DiscordAuthService.HasRole with
 * role ids from DiscordAuthConfig, and every tier except Base needs an authenticated session.
 * Tweak references are lower-cased and classified by substring: free tweaks first, then product
 * tiers matched by keyword, then the Comp and Pro bundle markers. All state is static read-only
 * tables, so no setup or call order is needed.
 */
using ZenriNix.Infrastructure;
using ZenriNix.Models;

namespace ZenriNix.Services;

public static class TierAccessService
{
    /// <summary>
    /// Role id per paid tier. Base has no entry because it needs no role, and a tier missing here
    /// makes HasSpecificProductRole return false.
    /// </summary>
    private static readonly IReadOnlyDictionary<ProductTier, string> RoleByTier = new Dictionary<ProductTier, string>
    {
        [ProductTier.Ultimate] = DiscordAuthConfig.UltimateRoleId,
        [ProductTier.Advanced] = DiscordAuthConfig.AdvancedRoleId,
        [ProductTier.AllInOne] = DiscordAuthConfig.AllInOneRoleId,
        [ProductTier.FpsBoost] = DiscordAuthConfig.FpsBoostRoleId,
        [ProductTier.PingReducer] = DiscordAuthConfig.PingReducerRoleId,
        [ProductTier.LowDelay] = DiscordAuthConfig.LowDelayRoleId,
        [ProductTier.KbmOverclock] = DiscordAuthConfig.KbmOverclockRoleId,
        [ProductTier.ControllerOverclock] = DiscordAuthConfig.ControllerOverclockRoleId,
    };

    /// <summary>
    /// The five per-product tiers, as distinct from the Base, Advanced, Ultimate and All-in-One
    /// bundles. Their order sets the order of product tiers in AllTiers, GetActiveTiers and
    /// GetMatchingProductTiers.
    /// </summary>
    private static readonly ProductTier[] ProductTiers =
    [
        ProductTier.FpsBoost,
        ProductTier.PingReducer,
        ProductTier.LowDelay,
        ProductTier.KbmOverclock,
        ProductTier.ControllerOverclock,
    ];

    /// <summary>
    /// Labels read by GetDisplayName and, through it, by GetAccessDeniedMessage.
    /// </summary>
    private static readonly IReadOnlyDictionary<ProductTier, string> DisplayNames = new Dictionary<ProductTier, string>
    {
        [ProductTier.Base] = "Free",
        [ProductTier.Ultimate] = "Ultimate",
        [ProductTier.Advanced] = "Advanced",
        [ProductTier.AllInOne] = "All-in-One",
        [ProductTier.FpsBoost] = "FPS Boost",
        [ProductTier.PingReducer] = "Ping Reducer",
        [ProductTier.LowDelay] = "Low Delay",
        [ProductTier.KbmOverclock] = "KBM Overclock",
        [ProductTier.ControllerOverclock] = "Controller Overclock",
    };

    /// <summary>Tiers shown as separate groups under Creator Home.</summary>
    public static IReadOnlyList<ProductTier> HomeTiers =>
    [
        ProductTier.Base,
        ProductTier.Advanced,
        ProductTier.Ultimate,
        ProductTier.AllInOne,
    ];

    /// <summary>
    /// Bundles followed by the product tiers. Being expression-bodied, it builds a new list on
    /// every read.
    /// </summary>
    public static IReadOnlyList<ProductTier> AllTiers =>
    [
        ProductTier.Base,
        ProductTier.Advanced,
        ProductTier.Ultimate,
        ProductTier.AllInOne,
        ..ProductTiers,
    ];

    /// <summary>
    /// A tier without a label falls back to its enum member name.
    /// </summary>
    public static string GetDisplayName(ProductTier tier)
        => DisplayNames.TryGetValue(tier, out var name) ? name : tier.ToString();

    public static bool IsAuthenticated(DiscordAuthService auth) => auth.Session.IsAuthenticated;

    public static bool HasUltimateRole(DiscordAuthService auth)
        => auth.Session.IsAuthenticated && auth.HasRole(DiscordAuthConfig.UltimateRoleId);

    public static bool HasAllInOneRole(DiscordAuthService auth)
        => auth.Session.IsAuthenticated && auth.HasRole(DiscordAuthConfig.AllInOneRoleId);

    public static bool HasAdvancedRole(DiscordAuthService auth)
        => auth.Session.IsAuthenticated && auth.HasRole(DiscordAuthConfig.AdvancedRoleId);

    /// <summary>
    /// Gives the same result as HasTier(auth, Advanced), since the Ultimate and All-in-One roles
    /// each include Advanced.
    /// </summary>
    public static bool HasAdvancedAccess(DiscordAuthService auth)
        => auth.Session.IsAuthenticated &&
           (HasAdvancedRole(auth) || HasUltimateRole(auth) || HasAllInOneRole(auth));

    public static bool HasUltimateAccess(DiscordAuthService auth)
        => auth.Session.IsAuthenticated && (HasUltimateRole(auth) || HasAllInOneRole(auth));

    /// <summary>True when the user holds the product-specific Discord role only.</summary>
    public static bool HasSpecificProductRole(DiscordAuthService auth, ProductTier tier)
    {
        // Bundle tiers are excluded so a bundle role never counts as a product role; HasTier
        // handles bundles itself.
        if (!auth.Session.IsAuthenticated || tier is ProductTier.Base or ProductTier.Ultimate
            or ProductTier.Advanced or ProductTier.AllInOne)
            return false;
        if (!RoleByTier.TryGetValue(tier, out var roleId))
            return false;
        return auth.HasRole(roleId);
    }

    public static bool HasTier(DiscordAuthService auth, ProductTier tier)
    {
        // Base is granted to everyone, guests included, before the session check.
        if (tier == ProductTier.Base)
            return true;
        if (!auth.Session.IsAuthenticated)
            return false;
        // All-in-One grants every tier here, which is why the AllInOne arm below can simply return
        // false.
        if (HasAllInOneRole(auth))
            return true;
        // Advanced is implied by Ultimate, but product tiers are not. For example, an
        // Ultimate-only user asking for FpsBoost reaches the default arm and gets false.
        return tier switch
        {
            ProductTier.Advanced => HasAdvancedRole(auth) || HasUltimateRole(auth),
            ProductTier.Ultimate => HasUltimateRole(auth),
            ProductTier.AllInOne => false,
            _ => HasSpecificProductRole(auth, tier),
        };
    }

    public static bool HasAdvancedBundle(DiscordAuthService auth) => HasTier(auth, ProductTier.Advanced);

    public static bool HasUltimateBundle(DiscordAuthService auth) => HasTier(auth, ProductTier.Ultimate);

    public static bool HasAllInOneBundle(DiscordAuthService auth) => HasTier(auth, ProductTier.AllInOne);

    public static IReadOnlyList<ProductTier> GetActiveTiers(DiscordAuthService auth)
    {
        // Guests get an empty list rather than Base, even though HasTier reports Base as held for
        // them.
        if (!auth.Session.IsAuthenticated)
            return Array.Empty<ProductTier>();
        if (HasAllInOneRole(auth))
            return AllTiers.ToList();

        // Built in the same order as AllTiers. For an Ultimate-only user the result is Base,
        // Advanced, Ultimate, with no product tiers.
        var tiers = new List<ProductTier> { ProductTier.Base };
        if (HasAdvancedRole(auth) || HasUltimateRole(auth))
            tiers.Add(ProductTier.Advanced);
        if (HasUltimateRole(auth))
            tiers.Add(ProductTier.Ultimate);
        foreach (var p in ProductTiers)
        {
            if (HasSpecificProductRole(auth, p))
                tiers.Add(p);
        }

        return tiers;
    }

    /// <summary>
    /// A reference can match more than one product tier. A null or empty reference matches none,
    /// because Contains on an empty string finds no keyword.
    /// </summary>
    public static IReadOnlyList<ProductTier> GetMatchingProductTiers(string? tweakReference)
    {
        var matches = new List<ProductTier>();
        foreach (var product in ProductTiers)
        {
            if (MatchesProductTier(tweakReference, product))
                matches.Add(product);
        }

        return matches;
    }

    /// <summary>
    /// True when the reference is not free and matches at least one product keyword. CanAccessTweak
    /// uses it as its last step, to refuse product-matched tweaks the user holds no role for.
    /// </summary>
    public static bool IsProductGatedTweak(string? tweakReference)
    {
        if (IsFreeTierTweak(tweakReference))
            return false;
        var lower = (tweakReference ?? "").ToLowerInvariant();
        var isCasualOnly = (lower.Contains("casual") || lower.Contains(".tweaks.casual."))
                           && !lower.Contains("comp")
                           && !lower.Contains("pro")
                           && !lower.Contains(".tweaks.competitive.")
                           && !lower.Contains(".tweaks.pro.");
        return GetMatchingProductTiers(tweakReference).Count > 0
               && !isCasualOnly;
    }

    /// <summary>
    /// Comp and Pro markers take precedence, so a reference containing both "casual" and "comp" is
    /// not free. Otherwise Casual references, the temp-file cleaner and four named network scripts
    /// are free. For example, "Network Flush DNS.bat" is free even though "network" also matches
    /// Ping Reducer.
    /// </summary>
    public static bool IsFreeTierTweak(string? tweakReference)
    {
        var lower = (tweakReference ?? "").ToLowerInvariant();
        var isComp = lower.Contains("comp") || lower.Contains(".tweaks.competitive.");
        var isPro = lower.Contains("pro") || lower.Contains(".tweaks.pro.")
                    || lower.Contains("ultimate performance");
        if (isComp || isPro)
            return false;
        if (lower.Contains("casual") || lower.Contains(".tweaks.casual."))
            return true;
        if (lower.Contains("delete temp files"))
            return true;
        if (lower.Contains("network flush") || lower.Contains("network reset")
            || lower.Contains("network google") || lower.Contains("network cloudflare"))
            return true;
        return false;
    }

    /// <summary>
    /// Order of decisions: free tweaks pass even for guests, and guests are refused everything
    /// else. Next, a held product tier matching the reference grants access. Then Pro needs
    /// Ultimate or All-in-One, and Comp needs Advanced or above. Last, an unmarked reference is
    /// refused only if it matches a product keyword.
    /// </summary>
    public static bool CanAccessTweak(DiscordAuthService auth, string? tweakReference)
    {
        if (IsFreeTierTweak(tweakReference))
            return true;
        if (!IsAuthenticated(auth))
            return false;

        // "Pro Gpu.REG" matches FpsBoost through "gpu", so an FPS Boost holder is granted it here
        // without Ultimate. A Ping Reducer holder falls through to the Pro check and is refused.
        if (GetMatchingProductTiers(tweakReference).Any(t => HasTier(auth, t)))
            return true;

        var lower = (tweakReference ?? "").ToLowerInvariant();
        var isComp = lower.Contains("comp") || lower.Contains(".tweaks.competitive.");
        var isPro = lower.Contains("pro") || lower.Contains(".tweaks.pro.")
                    || lower.Contains("ultimate performance");
        // Pro is tested before Comp, so a reference carrying both markers needs Ultimate-level
        // access.
        if (isPro)
            return HasUltimateAccess(auth);
        if (isComp)
            return HasAdvancedAccess(auth);

        // For example, "DNS Tweak.bat" has no Comp or Pro marker but matches Ping Reducer, so it
        // is refused unless the Ping Reducer role granted it above. A reference matching nothing
        // is allowed.
        if (IsProductGatedTweak(tweakReference))
            return false;

        return true;
    }

    public static bool ShouldShowTweakInUi(DiscordAuthService auth, string? tweakReference)
        => true;

    /// <summary>
    /// Product matches are checked first, and the message names every matched tier. Then come the
    /// Pro and Comp markers, in the same precedence CanAccessTweak uses. Anything else gets a
    /// sign-in prompt.
    /// </summary>
    public static string GetAccessDeniedMessage(string? tweakReference)
    {
        var matches = GetMatchingProductTiers(tweakReference);
        if (matches is { Count: > 0 })
        {
            var needed = string.Join(", ", matches.Select(GetDisplayName));
            return $"This feature requires the {needed} Discord role, or All-in-One for all product tiers.";
        }
        var lower = (tweakReference ?? "").ToLowerInvariant();
        if (lower.Contains("pro") || lower.Contains(".tweaks.pro.") || lower.Contains("ultimate performance"))
            return "This feature requires the Ultimate or All-in-One tier.";
        if (lower.Contains("comp") || lower.Contains(".tweaks.competitive."))
            return "This feature requires the Advanced, Ultimate, or All-in-One tier.";
        return "Sign in with Discord to unlock Advanced, Ultimate, and product tiers.";
    }

    /// <summary>
    /// Lower-cases once so the keyword helpers can assume lower-case input. Bundle tiers match
    /// nothing.
    /// </summary>
    public static bool MatchesProductTier(string? tweakReference, ProductTier tier)
    {
        var lower = (tweakReference ?? "").ToLowerInvariant();
        return tier switch
        {
            ProductTier.FpsBoost => IsFpsBoostTweak(lower),
            ProductTier.PingReducer => IsPingReducerTweak(lower),
            ProductTier.LowDelay => IsLowDelayTweak(lower),
            ProductTier.KbmOverclock => IsKbmOverclockTweak(lower),
            ProductTier.ControllerOverclock => IsControllerOverclockTweak(lower),
            _ => false,
        };
    }

    /// <summary>
    /// Exact, case-sensitive match on the view key. Any other view has no primary product.
    /// </summary>
    public static ProductTier? GetPrimaryProductForView(string viewKey) => viewKey switch
    {
        "Graphics" => ProductTier.FpsBoost,
        "Network & Input" => ProductTier.PingReducer,
        "CPU & Memory" => ProductTier.LowDelay,
        _ => null,
    };

    private static bool IsFpsBoostTweak(string lower) =>
        lower.Contains("gpu") || lower.Contains("graphics") || lower.Contains("nvidia")
        || lower.Contains("tdr") || lower.Contains("display processing") || lower.Contains("preemption");

    private static bool IsPingReducerTweak(string lower) =>
        lower.Contains("network") || lower.Contains("dns") || lower.Contains("winsock")
        || lower.Contains("mtu") || lower.Contains("ndis");

    private static bool IsLowDelayTweak(string lower) =>
        lower.Contains("latency") || lower.Contains("dwm priority") || lower.Contains("cpu boost")
        || lower.Contains("interrupt") || lower.Contains("pro cpu") || lower.Contains("comp cpu");

    /// <summary>
    /// Peripheral references are split by whether they mention mouse or keyboard. "Casual Mouse
    /// Queue.reg" counts as KBM, while "1. Comp Peripherals.reg", which names neither, falls to
    /// Controller Overclock.
    /// </summary>
    private static bool IsKbmOverclockTweak(string lower) =>
        lower.Contains("mouse queue") || lower.Contains("keyboard queue")
        || (lower.Contains("peripheral") && (lower.Contains("mouse") || lower.Contains("keyboard")))
        || lower.Contains("hid") || lower.Contains("zero-input");

    private static bool IsControllerOverclockTweak(string lower) =>
        lower.Contains("controller") || (lower.Contains("peripheral") && !lower.Contains("mouse") && !lower.Contains("keyboard"));
}

/*
 * Turns a preset tier into the sorted list of tweak resource paths it applies. The Base, Advanced
 * and Ultimate presets look up fixed file names through TweakService.FindFile, under a "Casual:",
 * "Comp:" or "Pro:" prefix. All-in-One takes the union of those three, and any other tier selects
 * every resource whose name matches that product's keywords. Names that cannot be resolved are
 * dropped, and results are de-duplicated and ordered case-insensitively.
 */
using ZenriNix.Models;
using ZenriNix.Services;

namespace ZenriNix;

internal static class TweakPresetCatalog
{
    /// <summary>
    /// Looked up with the "Casual:" prefix. The Advanced and Ultimate lists below pair with "Comp:"
    /// and "Pro:" respectively.
    /// </summary>
    private static readonly IReadOnlyList<string> FreeApplyFragments =
    [
        "Casual Game Mode.reg",
        "Casual Game Bar.reg",
        "Casual Notifications.reg",
        "Casual Shared Experiences.reg",
        "Casual Clipboard.reg",
        "Casual Visual Effects.reg",
        "Casual Transparency.reg",
        "Casual Xbox Services.reg",
        "Casual Multimedia.reg",
        "Delete Temp Files ( Safe To Run ).bat",
        "Casual Cpu.reg",
        "Casual Priority Separation.reg",
        "Casual Prefetch.reg",
        "Casual Gpu.REG",
        "Casual GPU Priority.reg",
        "1. Casual Power Throttling.reg",
        "Network Flush DNS.bat",
        "Network Reset Winsock.bat",
        "Network Reset IP.bat",
        "Network Cloudflare DNS.bat",
        "Network Google DNS.bat",
        "1. Casual Peripherals.reg",
        "Casual Mouse Queue.reg",
        "Casual Keyboard Queue.reg",
    ];

    private static readonly IReadOnlyList<string> AdvancedApplyFragments =
    [
        "Comp Windows Boost.reg",
        "Comp Windows Debloat.bat",
        "Comp Notification Center.reg",
        "Comp News Interests.reg",
        "Comp Edge Optimization.reg",
        "Comp Search History.reg",
        "Comp Sync Settings.reg",
        "Comp Network.bat",
        "1. Comp Peripherals.reg",
        "Comp Cpu Boost.reg",
        "Comp DWM Priority.reg",
        "Comp Memory Cache.reg",
        "Comp Gpu.REG",
        "Comp Display Processing.reg",
        "Comp TDR Disable.reg",
        "1. Comp Power Throttling.reg",
        "1. Comp Disable Power Saving Features.reg",
    ];

    private static readonly IReadOnlyList<string> UltimateApplyFragments =
    [
        "Pro Windows.reg",
        "3. Pro Windows Debloat.bat",
        "Pro Disable Timers.bat",
        "Pro Explorer Performance.reg",
        "Pro Policy Tweaks.reg",
        "Pro Classic Photo Viewer.reg",
        "Pro Classic Menu.reg",
        "Pro NDIS Disable.bat",
        "Pro MTU Tweak.bat",
        "Pro Network.bat",
        "1. Pro Peripherals.reg",
        "Pro Cpu.reg",
        "Pro Latency Tweak.reg",
        "1. Pro Memory Tweaks.reg",
        "Pro Gpu.REG",
        "Pro Corvex Hidden Nvidia Profile.bat",
        "Pro GPU Preemption.reg",
        "Ultimate Performance.BAT",
        "Pro Hidden Power Settings.bat",
        "1. Pro Power Throttling.reg",
        "1. Pro Disable Power Saving Features.reg",
    ];

    public static List<string> ResolvePresetFiles(ProductTier preset)
    {
        if (preset == ProductTier.AllInOne)
        {
            // All-in-One covers only the three bundle lists, so product-tier resources outside
            // those lists are not added.
            var union = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            union.UnionWith(ResolveTierFiles("Casual:", FreeApplyFragments));
            union.UnionWith(ResolveTierFiles("Comp:", AdvancedApplyFragments));
            union.UnionWith(ResolveTierFiles("Pro:", UltimateApplyFragments));
            return union.OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }

        if (preset == ProductTier.Base)
            return ResolveTierFiles("Casual:", FreeApplyFragments);
        if (preset == ProductTier.Advanced)
            return ResolveTierFiles("Comp:", AdvancedApplyFragments);
        if (preset == ProductTier.Ultimate)
            return ResolveTierFiles("Pro:", UltimateApplyFragments);
        // Every remaining tier is treated as a product tier. A tier that MatchesProductTier does
        // not handle yields an empty list.
        return ResolveProductTierFiles(preset);
    }

    private static List<string> ResolveTierFiles(
        string tierPrefix,
        IReadOnlyList<string> applyFragments)
    {
        // A case-insensitive set stops two fragments that resolve to the same path from appearing
        // twice.
        var paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var fragment in applyFragments)
        {
            var path = TweakService.FindFile(tierPrefix + fragment);
            if (path is not null)
                paths.Add(path);
        }

        return paths.OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
    }

    private static List<string> ResolveProductTierFiles(ProductTier product)
    {
        // Names containing "revert" or "restore" are excluded before keyword matching. Matching
        // uses the same rules as the TierAccessService access checks, so, for example, a Ping
        // Reducer preset picks up any name containing "network", "dns", "winsock", "mtu" or
        // "ndis".
        return TweakService.TweakResourceNamesPublic()
            .Where(n =>
            {
                var lower = n.ToLowerInvariant();
                return !lower.Contains("revert") && !lower.Contains("restore");
            })
            .Where(n => TierAccessService.MatchesProductTier(n, product))
            .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }
}

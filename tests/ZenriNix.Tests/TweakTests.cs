using ZenriNix.Models;
using ZenriNix.Services;

namespace ZenriNix.Tests;

/// <summary>The main window's tweak groups, resolved through the program's embedded tweak files, and their tags.</summary>
public class TweakTests
{
    private static List<string> FileNames(ProductTier tier)
        => TweakPresetCatalog.ResolvePresetFiles(tier).Select(TweakService.GetFileName).ToList();

    [Fact]
    public void Bundle_presets_resolve_their_lists_and_all_in_one_their_union()
    {
        var free = TweakPresetCatalog.ResolvePresetFiles(ProductTier.Base);
        // Concat keeps any duplicates, so the equality below also fixes All-in-One to exactly this
        // sorted list of 62 names, 24 of them from Base.
        var union = free
            .Concat(TweakPresetCatalog.ResolvePresetFiles(ProductTier.Advanced))
            .Concat(TweakPresetCatalog.ResolvePresetFiles(ProductTier.Ultimate))
            .Order(StringComparer.OrdinalIgnoreCase);

        Assert.Equal(24, free.Count);
        Assert.All(free, name => Assert.StartsWith("ZenriNix.Tweaks.Casual.", name));
        Assert.Equal(union, TweakPresetCatalog.ResolvePresetFiles(ProductTier.AllInOne));
        Assert.Equal(62, union.Count());
    }

    [Fact]
    public void A_product_preset_holds_the_files_matching_the_product()
    {
        // FPS Boost draws on Comp and Pro files but not the Casual Game Mode file, and every entry
        // it lists must satisfy MatchesProductTier.
        var fpsBoost = FileNames(ProductTier.FpsBoost);

        Assert.Contains("Comp TDR Disable.reg", fpsBoost);
        Assert.Contains("Pro Corvex Hidden Nvidia Profile.bat", fpsBoost);
        Assert.DoesNotContain("Casual Game Mode.reg", fpsBoost);
        Assert.All(fpsBoost, name => Assert.True(TierAccessService.MatchesProductTier(name, ProductTier.FpsBoost)));
    }

    [Fact]
    public void FindFile_maps_the_prefix_to_its_folder_ignoring_case()
    {
        // "comp:" selects the Competitive folder and the name matches regardless of case, while
        // the result keeps the resource's own casing, ".REG".
        Assert.Equal("ZenriNix.Tweaks.Competitive.Comp Gpu.REG", TweakService.FindFile("comp:comp gpu.reg"));
        Assert.Null(TweakService.FindFile("Comp:Missing Tweak.reg"));
        // The prefix decides the folder, so a Casual file is not found under "Pro:", and a name
        // with no prefix is not found at all.
        Assert.Null(TweakService.FindFile("Pro:Casual Game Mode.reg"));
        Assert.Null(TweakService.FindFile("Casual Game Mode.reg"));
    }

    [Fact]
    public void A_tweak_tag_reads_back_from_its_file()
    {
        var tag = TweakService.ReadTag(TweakService.FindFile("Pro:Ultimate Performance.BAT")!);

        // The subtitle is the middle of the three parts.
        Assert.Equal("Adds and activates the Ultimate Performance power plan.|||Ultimate Performance on.|||The plan keeps the CPU and devices at full power.", tag);
        Assert.Equal("Ultimate Performance on.", TweakDetailsParser.GetSubtitleFromTag(tag));
        Assert.Equal("Turns on Windows Game Mode.", TweakDetailsParser.Parse(TweakService.ReadTag(TweakService.FindFile("Casual:Casual Game Mode.reg")!), "Casual Game Mode").About);
    }

    [Fact]
    public void Details_parser_reads_three_part_two_part_plain_and_missing_tags()
    {
        // Three parts map in order to about, subtitle and why.
        Assert.Equal(("About.", "Sub.", "Why."), TweakDetailsParser.Parse("About.|||Sub.|||Why.", "Tweak"));

        // With two parts the why is generated from the trimmed name, so " Tweak " gives text that
        // starts "Tweak is included".
        var twoParts = TweakDetailsParser.Parse("About.|||Sub.", " Tweak ");
        Assert.Equal(("About.", "Sub."), (twoParts.About, twoParts.Subtitle));
        Assert.StartsWith("Tweak is included", twoParts.Why);

        // A tag with no separator is trimmed and becomes the subtitle, and the about text is built
        // around it.
        var plain = TweakDetailsParser.Parse(" Sub only. ", "Tweak");
        Assert.Equal("Sub only.", plain.Subtitle);
        Assert.Contains("Sub only.", plain.About);
        Assert.Equal("Sub only.", TweakDetailsParser.GetSubtitleFromTag(" Sub only. "));

        // A null tag and name give an empty subtitle and a generic about text that starts "This
        // tweak".
        var none = TweakDetailsParser.Parse(null, null);
        Assert.Equal(string.Empty, none.Subtitle);
        Assert.StartsWith("This tweak", none.About);
        Assert.Equal(string.Empty, TweakDetailsParser.GetSubtitleFromTag(null));
    }
}

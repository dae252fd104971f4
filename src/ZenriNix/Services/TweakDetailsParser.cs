/*
 * Splits a tweak's tag on "|||" into about, subtitle and why texts, filling any gaps with
 * generated wording built from the tweak title. GetSubtitleFromTag returns only the second
 * segment, or the whole trimmed tag when there is no delimiter. That matches the subtitle Parse
 * returns for the same tag.
 */
namespace ZenriNix.Services;

/// <summary>Parses tweak load tags: "About description|||Why we include this".</summary>
public static class TweakDetailsParser
{
    public const string Delimiter = "|||";

    public static string GetSubtitleFromTag(string? tag)
    {
        if (string.IsNullOrWhiteSpace(tag))
            return string.Empty;
        if (tag.Contains(Delimiter, StringComparison.Ordinal))
        {
            var parts = tag.Split(Delimiter);
            return (parts.Length >= 2 ? parts[1] : parts[0]).Trim();
        }

        return tag.Trim();
    }

    public static (string About, string Subtitle, string Why) Parse(string? tag, string? title)
    {
        // A blank title becomes "This tweak" in all generated text.
        var name = string.IsNullOrWhiteSpace(title) ? "This tweak" : title.Trim();

        if (!string.IsNullOrWhiteSpace(tag) && tag.Contains(Delimiter, StringComparison.Ordinal))
        {
            var parts = tag.Split(Delimiter);
            var about = parts.Length > 0 ? parts[0].Trim() : string.Empty;
            var subtitle = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            var why = parts.Length > 2 ? parts[2].Trim() : string.Empty;

            // Segments past the third are ignored. With two segments, such as "Cuts delay|||Faster
            // input", the why text is generated from the title.
            if (parts.Length >= 3)
                return (about, subtitle, why);
            if (parts.Length == 2)
                return (about, subtitle, DefaultWhy(name));
            return (about, about, DefaultWhy(name));
        }

        // A tag without the delimiter is treated as a bare subtitle and also embedded in the
        // generated about text. A null or blank tag gets the generic about text instead.
        var legacySubtitle = tag?.Trim() ?? string.Empty;
        var aboutFallback = string.IsNullOrWhiteSpace(legacySubtitle)
            ? $"{name} applies a registry import or elevated script included with Galnolio Tweaks to adjust Windows behavior for performance-oriented workloads."
            : $"{name} applies a registry import or elevated script. {legacySubtitle} The change is applied with administrator consent when you enable the tweak.";

        return (aboutFallback, legacySubtitle, DefaultWhy(name));
    }

    private static string DefaultWhy(string title)
        => $"{title} is included to reduce input lag and improve responsiveness in games and desktop applications when you want Windows tuned for real-time workloads rather than maximum power savings.";
}

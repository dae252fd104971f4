using System.IO;
using System.Reflection;
using Support;

namespace ZenriNix.Services;

/// <summary>The tweak files embedded in the program from Tweaks/Casual, Tweaks/Competitive and Tweaks/Pro.</summary>
public static class TweakService
{
    private static readonly Assembly TweakAssembly = typeof(TweakService).Assembly;

    /// <summary>The prefixes that TweakPresetCatalog puts before a file name, and their folders.</summary>
    private static readonly IReadOnlyDictionary<string, string> Folders = new Dictionary<string, string>
    {
        ["Casual:"] = "ZenriNix.Tweaks.Casual.",
        ["Comp:"] = "ZenriNix.Tweaks.Competitive.",
        ["Pro:"] = "ZenriNix.Tweaks.Pro.",
    };

    public static IReadOnlyList<string> TweakResourceNamesPublic()
        => TweakAssembly.GetManifestResourceNames()
            .Where(n => Folders.Values.Any(folder => n.StartsWith(folder, StringComparison.Ordinal)))
            .ToList();

    /// <summary>The resource name of a prefixed file such as "Comp:Comp Gpu.REG", or null when there is none.</summary>
    public static string? FindFile(string reference)
    {
        var prefix = Folders.Keys.FirstOrDefault(p => reference.StartsWith(p, StringComparison.OrdinalIgnoreCase));
        if (prefix is null)
            return null;
        var name = Folders[prefix] + reference[prefix.Length..];
        return TweakResourceNamesPublic().FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The file name of a tweak resource, without its folder.</summary>
    public static string GetFileName(string resourceName)
        => Folders.Values.FirstOrDefault(folder => resourceName.StartsWith(folder, StringComparison.Ordinal)) is { } f
            ? resourceName[f.Length..]
            : resourceName;

    /// <summary>The tag comment line, "About|||Subtitle|||Why", without its comment marker; empty when there is none.</summary>
    public static string ReadTag(string resourceName)
    {
        using var reader = new StreamReader(TweakAssembly.GetManifestResourceStream(resourceName)!);
        for (var line = reader.ReadLine(); line is not null; line = reader.ReadLine())
        {
            if (line.Contains(TweakDetailsParser.Delimiter, StringComparison.Ordinal))
                return line.TrimStart(';', ':', ' ');
        }

        return string.Empty;
    }

    /// <summary>Writes the tweak to a temp file with its own extension, runs it, deletes it, and returns its exit code.</summary>
    public static int ApplyTweak(string resourceName)
    {
        var extension = Path.GetExtension(resourceName);
        var path = Path.ChangeExtension(AppDataPaths.CreateTempFilePath(), extension);
        try
        {
            using (var source = TweakAssembly.GetManifestResourceStream(resourceName)!)
            using (var target = File.Create(path))
                source.CopyTo(target);
            return ScriptRunner.RunScript(path, extension.TrimStart('.'));
        }
        finally
        {
            File.Delete(path);
        }
    }
}

using System;
using System.IO;
namespace Support;
/// <summary>
/// The program's folders: the saved session under LocalApplicationData, generated scripts in a
/// temp folder of its own.
/// </summary>
internal static class AppDataPaths
{
    public static string SessionFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZenriNix", "session.json");
    /// <summary>
    /// A fresh path ending in ".cmd"; the folder is created, the file is not.
    /// </summary>
    public static string CreateTempFilePath()
    {
        var folder = Path.Combine(Path.GetTempPath(), "ZenriNix");
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, Guid.NewGuid().ToString("N") + ".cmd");
    }
}

using System.IO;
using System.Text.Json;
using Support;
using ZenriNix.Models;
using ZenriNix.Services;

namespace ZenriNix;

/// <summary>The one signed-in session that the windows share, saved between runs without its roles.</summary>
public sealed class AuthSessionProvider
{
    private static readonly AuthSessionProvider Instance = new();

    public DiscordAuthService Auth { get; } = new();

    public static AuthSessionProvider GetInstance() => Instance;

    public AuthSession GetSession() => Auth.Session;

    /// <summary>
    /// Restores the saved session. No file, an expired token or a failed call leaves the user signed
    /// out. AppBootstrap waits on this on the UI thread, so no await resumes there.
    /// </summary>
    public async Task InitializeAsync()
    {
        var path = AppDataPaths.SessionFilePath;
        var saved = File.Exists(path)
            ? JsonSerializer.Deserialize<AuthSession>(await File.ReadAllTextAsync(path).ConfigureAwait(false))
            : null;
        await Auth.RestoreAsync(saved ?? new AuthSession()).ConfigureAwait(false);
    }

    /// <summary>Saves the tokens and the user; roles are never saved.</summary>
    public void SaveSession()
    {
        var path = AppDataPaths.SessionFilePath;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, JsonSerializer.Serialize(Auth.Session));
    }
}

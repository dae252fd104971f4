/*
 * Reads discord.json from the program folder once, when the class is first used, into a map of key
 * to JSON value, and each property then looks up the key spelled like its own name. With no file
 * the map is empty, so every text property is empty, RedirectPort is 0 and IsConfigured is false.
 * The file is never read again, so edits take effect only after a restart.
 */
using System.IO;
using System.Text.Json;

namespace ZenriNix.Infrastructure;

/// <summary>Discord application, guild and role ids, read from discord.json beside the program.</summary>
public static class DiscordAuthConfig
{
    private static readonly Dictionary<string, JsonElement> Settings = Load();

    public static string ClientId => Text(nameof(ClientId));

    public static string GuildId => Text(nameof(GuildId));

    /// <summary>
    /// Only ClientId and GuildId are checked here; empty role ids or an empty ApiBaseUrl still
    /// count as configured.
    /// </summary>
    public static bool IsConfigured => !string.IsNullOrWhiteSpace(ClientId) && !string.IsNullOrWhiteSpace(GuildId);

    public static string UltimateRoleId => Text(nameof(UltimateRoleId));

    public static string AdvancedRoleId => Text(nameof(AdvancedRoleId));

    public static string AllInOneRoleId => Text(nameof(AllInOneRoleId));

    public static string FpsBoostRoleId => Text(nameof(FpsBoostRoleId));

    public static string PingReducerRoleId => Text(nameof(PingReducerRoleId));

    public static string LowDelayRoleId => Text(nameof(LowDelayRoleId));

    public static string KbmOverclockRoleId => Text(nameof(KbmOverclockRoleId));

    public static string ControllerOverclockRoleId => Text(nameof(ControllerOverclockRoleId));

    /// <summary>Loopback port that receives the OAuth2 redirect.</summary>
    public static int RedirectPort => Settings.TryGetValue(nameof(RedirectPort), out var port) ? port.GetInt32() : 0;

    public static string ApiBaseUrl => Text(nameof(ApiBaseUrl)).TrimEnd('/');

    /// <summary>
    /// A missing key or a JSON null gives empty text; GetString throws on any other non-string
    /// value, such as a number.
    /// </summary>
    private static string Text(string name)
        => Settings.TryGetValue(name, out var value) ? value.GetString() ?? string.Empty : string.Empty;

    private static Dictionary<string, JsonElement> Load()
    {
        var path = Path.Combine(AppContext.BaseDirectory, "discord.json");
        return File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) ?? new()
            : new();
    }
}

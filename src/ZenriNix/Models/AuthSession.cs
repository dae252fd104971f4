using System.Text.Json.Serialization;

namespace ZenriNix.Models;

/// <summary>
/// The signed-in Discord user. Roles are never saved with the session; they are read again from
/// Discord.
/// </summary>
public sealed class AuthSession
{
    public string? AccessToken { get; set; }

    public string? RefreshToken { get; set; }

    public DateTimeOffset AccessTokenExpiresAt { get; set; }

    public string? UserId { get; set; }

    public string? Username { get; set; }

    [JsonIgnore]
    public HashSet<string> RoleIds { get; set; } = new(StringComparer.Ordinal);

    /// <summary>Signed in only while there is an access token that has not expired.</summary>
    [JsonIgnore]
    public bool IsAuthenticated
        => !string.IsNullOrEmpty(AccessToken) && AccessTokenExpiresAt > DateTimeOffset.UtcNow;
}

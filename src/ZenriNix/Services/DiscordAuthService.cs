using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text.Json;
using Resources;
using Support;
using ZenriNix.Infrastructure;
using ZenriNix.Models;

namespace ZenriNix.Services;

/// <summary>Discord OAuth2 sign-in, and the roles the signed-in user holds in the product's guild.</summary>
public sealed class DiscordAuthService
{
    private static readonly HttpClient Http = new();

    public AuthSession Session { get; private set; } = new();

    /// <summary>Role ids compare ordinally; an empty id is never held.</summary>
    public bool HasRole(string roleId) => !string.IsNullOrEmpty(roleId) && Session.RoleIds.Contains(roleId);

    /// <summary>
    /// The authorization-code flow in the browser. False when the callback gives no code or a call
    /// to Discord fails.
    /// </summary>
    public async Task<bool> SignInAsync()
    {
        var state = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        var redirectUri = $"http://localhost:{DiscordAuthConfig.RedirectPort}{StringTable.GetString452()}";
        var authorizeUrl = $"{DiscordAuthConfig.ApiBaseUrl}/oauth2/authorize?response_type=code"
            + $"&client_id={Uri.EscapeDataString(DiscordAuthConfig.ClientId)}"
            + $"&scope={Uri.EscapeDataString("identify guilds.members.read")}"
            + $"&state={state}&redirect_uri={Uri.EscapeDataString(redirectUri)}";
        var code = await LoopbackCallback.WaitForCallbackAsync(authorizeUrl, state, DiscordAuthConfig.RedirectPort).ConfigureAwait(false);
        if (string.IsNullOrWhiteSpace(code))
            return false;

        using var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "authorization_code",
            ["code"] = code,
            ["redirect_uri"] = redirectUri,
            ["client_id"] = DiscordAuthConfig.ClientId,
        });
        try
        {
            using var response = await Http.PostAsync($"{DiscordAuthConfig.ApiBaseUrl}/oauth2/token", form).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return false;
            using var token = JsonDocument.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            var session = new AuthSession
            {
                AccessToken = token.RootElement.GetProperty("access_token").GetString(),
                RefreshToken = token.RootElement.GetProperty("refresh_token").GetString(),
                AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddSeconds(token.RootElement.GetProperty("expires_in").GetInt32()),
            };
            return await LoadMemberAsync(session).ConfigureAwait(false);
        }
        catch (HttpRequestException)
        {
            return false;
        }
    }

    /// <summary>
    /// Takes a saved session only while its token is valid and Discord still answers for it; the
    /// roles are read again, never taken from the file.
    /// </summary>
    public async Task<bool> RestoreAsync(AuthSession saved)
    {
        Session = new AuthSession();
        try
        {
            return saved.IsAuthenticated && await LoadMemberAsync(saved).ConfigureAwait(false);
        }
        catch (HttpRequestException)
        {
            return false;
        }
    }

    /// <summary>User and roles from the guild member endpoint; the session is kept only when that call succeeds.</summary>
    private async Task<bool> LoadMemberAsync(AuthSession session)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, $"{DiscordAuthConfig.ApiBaseUrl}/users/@me/guilds/{DiscordAuthConfig.GuildId}/member");
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.AccessToken);
        using var response = await Http.SendAsync(request).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
            return false;
        using var member = JsonDocument.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        var user = member.RootElement.GetProperty("user");
        session.UserId = user.GetProperty("id").GetString();
        session.Username = user.GetProperty("username").GetString();
        session.RoleIds = member.RootElement.GetProperty("roles").EnumerateArray()
            .Select(role => role.GetString() ?? string.Empty)
            .ToHashSet(StringComparer.Ordinal);
        Session = session;
        return true;
    }
}

// Stand-in for Discord, a sign-in service that is not rebuilt here. A loopback HTTP server that
// answers only the guild member endpoint, for the access tokens that a test registers with it; a
// token holds no roles unless the test grants them, and any other token is refused.
using System.Collections.Concurrent;
using System.Net;
using System.Text.Json;

namespace ZenriNix.Stubs;

internal sealed class DiscordStandIn : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly ConcurrentDictionary<string, Member> _members = new();
    private readonly string _memberPath;

    /// <param name="apiBaseUrl">A loopback URL, such as the ApiBaseUrl of the tests' discord.json.</param>
    public DiscordStandIn(string apiBaseUrl, string guildId)
    {
        var baseUri = new Uri(apiBaseUrl.TrimEnd('/') + "/");
        _memberPath = $"{baseUri.AbsolutePath}users/@me/guilds/{guildId}/member";
        _listener.Prefixes.Add(baseUri.GetLeftPart(UriPartial.Authority) + "/");
        _listener.Start();
        _ = ServeAsync();
    }

    public void Register(string accessToken, string userId, string username)
        => _members[accessToken] = new Member(userId, username, new ConcurrentBag<string>());

    public void Grant(string accessToken, params string[] roleIds)
    {
        foreach (var roleId in roleIds)
            _members[accessToken].Roles.Add(roleId);
    }

    public void Dispose() => _listener.Close();

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception ex) when (ex is HttpListenerException or ObjectDisposedException)
            {
                return;
            }

            var authorization = context.Request.Headers["Authorization"] ?? string.Empty;
            var token = authorization.StartsWith("Bearer ", StringComparison.Ordinal) ? authorization["Bearer ".Length..] : string.Empty;
            if (context.Request.Url?.AbsolutePath != _memberPath)
            {
                context.Response.StatusCode = 404;
            }
            else if (_members.TryGetValue(token, out var member))
            {
                var body = JsonSerializer.SerializeToUtf8Bytes(new { user = new { id = member.UserId, username = member.Username }, roles = member.Roles });
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(body);
            }
            else
            {
                context.Response.StatusCode = 401;
            }

            context.Response.Close();
        }
    }

    private sealed record Member(string UserId, string Username, ConcurrentBag<string> Roles);
}

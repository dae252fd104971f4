/*
 * Each test saves a session through AuthSessionProvider with a chosen token, expiry and role set,
 * then calls InitializeAsync and checks what the restore kept. xUnit builds a new instance for
 * every test, so each one gets its own _discord and its own temporary XDG_DATA_HOME, which Dispose
 * deletes. The third test deletes that folder to leave no saved session behind. The last test
 * reaches the private raw TCP callback listener by reflection.
 */
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using ZenriNix.Infrastructure;
using ZenriNix.Services;
using ZenriNix.Stubs;

namespace ZenriNix.Tests;

/// <summary>
/// The start's session restore through AuthSessionProvider, against the Discord stand-in that the
/// tests' discord.json points at, with the data folder in a temporary one.
/// </summary>
public class SessionRestoreTests : IDisposable
{
    private readonly DiscordStandIn _discord = new(DiscordAuthConfig.ApiBaseUrl, DiscordAuthConfig.GuildId);
    private readonly string _dataHome = Directory.CreateTempSubdirectory().FullName;

    public SessionRestoreTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);

    public void Dispose()
    {
        _discord.Dispose();
        Directory.Delete(_dataHome, recursive: true);
    }

    /// <summary>
    /// Writes the fields straight onto the provider's current session and saves it; UserId "42"
    /// matches the id every test registers with _discord.
    /// </summary>
    private static AuthSessionProvider SaveSession(string token, TimeSpan expiresIn, params string[] roleIds)
    {
        var provider = AuthSessionProvider.GetInstance();
        var session = provider.GetSession();
        session.AccessToken = token;
        session.AccessTokenExpiresAt = DateTimeOffset.UtcNow + expiresIn;
        session.UserId = "42";
        session.Username = "saved";
        session.RoleIds = new HashSet<string>(roleIds, StringComparer.Ordinal);
        provider.SaveSession();
        return provider;
    }

    [Fact]
    public async Task Restore_takes_the_roles_discord_grants_not_the_saved_ones()
    {
        _discord.Register("granted", "42", "player");
        _discord.Grant("granted", DiscordAuthConfig.UltimateRoleId);
        // The saved role is All-in-One while Discord grants Ultimate; the assertions require the
        // restored roles to be replaced wholesale by Discord's list, so All-in-One access is lost.
        var provider = SaveSession("granted", TimeSpan.FromHours(1), DiscordAuthConfig.AllInOneRoleId);

        await provider.InitializeAsync();

        Assert.True(provider.GetSession().IsAuthenticated);
        Assert.Equal("player", provider.GetSession().Username);
        Assert.Equal([DiscordAuthConfig.UltimateRoleId], provider.GetSession().RoleIds);
        Assert.True(TierAccessService.HasUltimateBundle(provider.Auth));
        Assert.False(TierAccessService.HasAllInOneBundle(provider.Auth));
    }

    [Fact]
    public async Task Restore_with_no_roles_granted_signs_in_without_roles()
    {
        _discord.Register("plain", "42", "player");
        var provider = SaveSession("plain", TimeSpan.FromHours(1));

        await provider.InitializeAsync();

        Assert.True(provider.GetSession().IsAuthenticated);
        Assert.Empty(provider.GetSession().RoleIds);
    }

    [Fact]
    public async Task Expired_refused_or_missing_sessions_leave_the_user_signed_out()
    {
        _discord.Register("expired", "42", "player");
        // The expiry is a minute in the past, so the restore must refuse the session even though
        // Discord knows the token.
        var provider = SaveSession("expired", TimeSpan.FromMinutes(-1));
        await provider.InitializeAsync();
        Assert.False(provider.GetSession().IsAuthenticated);

        // "unknown" was never registered, so this session is refused by Discord rather than by
        // expiry.
        SaveSession("unknown", TimeSpan.FromHours(1));
        await provider.InitializeAsync();
        Assert.False(provider.GetSession().IsAuthenticated);

        _discord.Register("valid", "42", "player");
        SaveSession("valid", TimeSpan.FromHours(1));
        // A valid session is saved and then wiped with the folder, so the restore has nothing to
        // load; provider is the instance from the first save, reused across all three checks.
        Directory.Delete(_dataHome, recursive: true);
        Directory.CreateDirectory(_dataHome);
        await provider.InitializeAsync();
        Assert.False(provider.GetSession().IsAuthenticated);
    }

    [Fact]
    public async Task Sign_in_callback_over_raw_tcp_answers_the_browser()
    {
        // The raw TCP listener is the fallback when HttpListener cannot start, which it always can
        // here, so it is called directly. "true" stands in for the browser that opens the URL.
        var wait = typeof(DiscordAuthService).Assembly.GetType("Support.LoopbackCallback")!
            .GetMethod("WaitForTcpListenerAsync", BindingFlags.NonPublic | BindingFlags.Static)!;
        using var cancel = new CancellationTokenSource();
        // The arguments are the command to open the URL, the expected state, the port from
        // discord.json and the token; the task is not awaited, so it keeps listening while the
        // client connects.
        var callback = (Task<string?>)wait.Invoke(null, ["true", "state", DiscordAuthConfig.RedirectPort, cancel.Token])!;

        using (var browser = new TcpClient())
        {
            await browser.ConnectAsync("127.0.0.1", DiscordAuthConfig.RedirectPort);
            await browser.GetStream().WriteAsync(Encoding.ASCII.GetBytes("GET /favicon.ico HTTP/1.1\r\nHost: localhost\r\n\r\n"));
            // ReadToEndAsync finishes only when the listener closes the connection, so this also
            // requires the listener to close after its 400 answer to a request carrying no code or
            // state.
            Assert.StartsWith("HTTP/1.1 400", await new StreamReader(browser.GetStream()).ReadToEndAsync());
        }

        cancel.Cancel();
        // The task must still be pending after the bad request, because only the cancel may end
        // it, here with an OperationCanceledException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => callback);
    }
}

/*
 * Captures an authorization code from a browser redirect to a local port, first through
 * HttpListener on a localhost prefix and, if that throws HttpListenerException, through a raw
 * TcpListener on the loopback address. Both paths hand the shared loop a delegate that waits for
 * one request and returns its trimmed path, its query values and a responder bound to that
 * connection. The loop opens the authorize URL in the default browser. It answers wrong-path
 * requests with an error page and keeps waiting, then checks the error, state and code values in
 * that order. Every request is answered through its responder, which writes an HTML page and
 * closes the connection.
 */
using Resources;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Support;

internal static class LoopbackCallback
{
    /// <summary>
    /// Returns the code, or null when the callback carries an error value, a state mismatch or no
    /// code, or when cancellation is seen between requests.
    /// </summary>
    public static async Task<string?> WaitForCallbackAsync(string authorizeUrl, string expectedState, int loopbackPort, CancellationToken cancellationToken = default)
    {
        try
        {
            return await WaitForHttpListenerAsync(authorizeUrl, expectedState, loopbackPort, cancellationToken).ConfigureAwait(false);
        }
        catch (HttpListenerException)
        {
            // Only an HttpListenerException switches to the TCP path; other exceptions propagate
            // to the caller.
            return await WaitForTcpListenerAsync(authorizeUrl, expectedState, loopbackPort, cancellationToken).ConfigureAwait(false);
        }
    }

    private static async Task<string?> WaitForHttpListenerAsync(string authorizeUrl, string expectedState, int loopbackPort, CancellationToken cancellationToken)
    {
        using HttpListener listener = new HttpListener();
        listener.Prefixes.Add($"http://localhost:{loopbackPort}/");
        listener.Start();
        try
        {
            return await WaitForCallbackAsync(authorizeUrl, expectedState, cancellationToken, async (CancellationToken token) =>
            {
                var context = await listener.GetContextAsync().ConfigureAwait(false);
                // Trimming the trailing slash makes /cb and /cb/ compare equal; a missing Url
                // yields an empty path.
                var path = context.Request.Url?.AbsolutePath.TrimEnd('/') ?? "";
                var queryString = context.Request.QueryString;
                // The responder captures this request's context so the shared loop can answer it
                // after validation.
                Func<bool, string?, Task> writeResponse = (success, message) => WriteHttpListenerResponse(context, success, message);
                return (path, queryString, writeResponse);
            }).ConfigureAwait(false);
        }
        finally
        {
            // Runs whether the loop returned or threw, releasing the prefix registration.
            listener.Stop();
            listener.Close();
        }
    }

    private static async Task<string?> WaitForTcpListenerAsync(string authorizeUrl, string expectedState, int loopbackPort, CancellationToken cancellationToken)
    {
        using TcpListener listener = new TcpListener(IPAddress.Loopback, loopbackPort);
        listener.Start();
        try
        {
            return await WaitForCallbackAsync(authorizeUrl, expectedState, cancellationToken, async (CancellationToken token) =>
            {
                // The stream owns the client's socket. The responder closes it after writing, or it is
                // closed here when the request cannot be read.
                TcpClient client = await listener.AcceptTcpClientAsync(token).ConfigureAwait(false);
                NetworkStream stream = client.GetStream();
                try
                {
                    using StreamReader reader = new StreamReader(stream, Encoding.ASCII, false, 4096, leaveOpen: true);

                    // Read HTTP request line
                    string? requestLine = await reader.ReadLineAsync(token).ConfigureAwait(false);

                    // Read and discard headers up until empty line
                    // The loop stops at the blank line that ends the headers, or when
                    // ReadLineAsync returns null at end of stream.
                    while (!string.IsNullOrEmpty(await reader.ReadLineAsync(token).ConfigureAwait(false)))
                    {
                    }

                    // A blank or malformed request line leaves an empty path and an empty query,
                    // which still get a response.
                    string path = "";
                    NameValueCollection queryString = new NameValueCollection();
                    if (!string.IsNullOrWhiteSpace(requestLine))
                    {
                        // For example, "GET /cb?x=1 HTTP/1.1" splits into three parts, and
                        // parts[1] is the request target "/cb?x=1".
                        string[] parts = requestLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        // Prefixing a host turns the request target into an absolute URI, so Uri
                        // can separate the path from the query.
                        if (parts.Length >= 2 && Uri.TryCreate(string.Concat("http://localhost", parts[1]), UriKind.Absolute, out Uri? uri))
                        {
                            path = uri.AbsolutePath.TrimEnd('/');
                            queryString = ParseQueryString(uri.Query);
                        }
                    }
                    // The responder holds the stream rather than the client; closing the stream
                    // after writing also closes the socket.
                    Func<bool, string?, Task> writeResponse = (success, message) => WriteTcpListenerResponse(stream, success, message);
                    return (path, queryString, writeResponse);
                }
                catch
                {
                    // Closes the connection on a read failure before rethrowing.
                    await stream.DisposeAsync();
                    throw;
                }
            }).ConfigureAwait(false);
        }
        finally
        {
            // Stops accepting connections; connections already accepted are closed by their
            // responders.
            listener.Stop();
        }
    }

    private static async Task<string?> WaitForCallbackAsync(string authorizeUrl, string expectedState, CancellationToken cancellationToken, Func<CancellationToken, Task<(string Path, NameValueCollection Query, Func<bool, string?, Task> Respond)>> waitOnce)
    {
        // The browser opens only after the listener has started, so the redirect cannot arrive
        // before something is listening. UseShellExecute is required on .NET Core to open a URL
        // with its default handler.
        Process.Start(new ProcessStartInfo(authorizeUrl) { UseShellExecute = true });
        while (!cancellationToken.IsCancellationRequested)
        {
            var (path, query, respond) = await waitOnce(cancellationToken).ConfigureAwait(false);
            // A request on any other path gets an error page, and the loop waits for another
            // request.
            if (!path.Equals(StringTable.GetString452(), StringComparison.OrdinalIgnoreCase))
            {
                await respond(false, StringTable.GetString453()).ConfigureAwait(false);
                continue;
            }

            // ParseQueryString keeps the last value for a repeated key, while HttpListener's
            // collection joins repeated values with commas.
            string? error = query[StringTable.GetString454()];
            string? errorDescription = query[StringTable.GetString455()];
            string? returnedState = query[StringTable.GetString456()];
            string? code = query[StringTable.GetString399()];

            // The error check runs first, so an error is reported even when state and code are
            // absent. The description is preferred over the bare error value.
            if (!string.IsNullOrWhiteSpace(error))
            {
                await respond(false, errorDescription ?? error).ConfigureAwait(false);
                return null;
            }

            // Ordinal, case-sensitive match; a null returned state never equals a non-null
            // expected state.
            if (!string.Equals(returnedState, expectedState, StringComparison.Ordinal))
            {
                await respond(false, StringTable.GetString457()).ConfigureAwait(false);
                return null;
            }

            if (string.IsNullOrWhiteSpace(code))
            {
                await respond(false, StringTable.GetString458()).ConfigureAwait(false);
                return null;
            }

            // The success page is sent before returning, so the browser is not left waiting.
            await respond(true, null).ConfigureAwait(false);
            return code;
        }
        return null;
    }

    private static NameValueCollection ParseQueryString(string? query)
    {
        NameValueCollection collection = new NameValueCollection();
        if (string.IsNullOrWhiteSpace(query)) return collection;
        // For example, "?a=1&b=&c" yields a="1", b="" and c="".
        string[] pairs = query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries);
        foreach (var pair in pairs)
        {
            // A limit of two keeps later '=' signs in the value, so "k=a=b" gives "a=b".
            string[] kv = pair.Split('=', 2);
            // UnescapeDataString decodes percent escapes only and does not turn '+' into a space.
            string key = Uri.UnescapeDataString(kv[0]);
            string value = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            // The indexer replaces any earlier value for the same key.
            collection[key] = value;
        }
        return collection;
    }

    private static async Task WriteHttpListenerResponse(HttpListenerContext context, bool success, string? message)
    {
        byte[] buffer = BuildHtmlPayload(success, message);
        context.Response.StatusCode = success ? 200 : 400;
        context.Response.ContentType = "text/html";
        // Setting the length before writing makes HttpListener send Content-Length instead of
        // chunked encoding.
        context.Response.ContentLength64 = buffer.Length;
        await context.Response.OutputStream.WriteAsync(buffer).ConfigureAwait(false);
        // Closing the output stream completes the response to the browser.
        context.Response.OutputStream.Close();
    }

    private static async Task WriteTcpListenerResponse(Stream stream, bool success, string? message)
    {
        byte[] buffer = BuildHtmlPayload(success, message);
        string status = success ? "200 OK" : "400 Bad Request";
        // Content-Length counts the bytes of the UTF-8 body, and Connection: close matches the
        // socket being closed after the body.
        string header = $"HTTP/1.1 {status}\r\nContent-Type: text/html\r\nContent-Length: {buffer.Length}\r\nConnection: close\r\n\r\n";
        byte[] headerBytes = Encoding.ASCII.GetBytes(header);
        await stream.WriteAsync(headerBytes).ConfigureAwait(false);
        await stream.WriteAsync(buffer).ConfigureAwait(false);
        await stream.FlushAsync().ConfigureAwait(false);
        stream.Close();
    }

    private static byte[] BuildHtmlPayload(bool success, string? message)
    {
        string dataStatus = success ? "success" : "error";
        // The message is HTML-encoded because it can come from query values; the success text is
        // fixed.
        string contentText = success ? "Login Successful!" : WebUtility.HtmlEncode(message ?? "Authentication Failed.");
        // The status word is inserted twice between the string-table fragments, and the body text
        // is inserted after them.
        string html = StringTable.GetString108() + WebUtility.HtmlEncode(dataStatus) + StringTable.GetString109() + WebUtility.HtmlEncode(dataStatus) + StringTable.GetString110() + contentText + StringTable.GetString111();
        return Encoding.UTF8.GetBytes(html);
    }
}

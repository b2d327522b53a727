// Stands in for the Solvelia cloud, which cannot be had here: a plain HttpListener on 127.0.0.1
// serving what the 006 cloud client sends and expects. Enrollment (POST /enroll) and refresh
// (POST /refresh) issue access and refresh tokens signed with a key made at start; the websocket
// (/ws) takes a client that sends the required headers and a valid access token, and sends it a
// "notify" when a job is queued; GET /jobs hands out the queued jobs one by one (404 when none is
// left) and POST /jobs takes a job's result. An enrollment token must carry sp.license_name; a
// device unenrolled here is refused a refresh with CLIENT_UNENROLLED. The tokens issued carry the
// device id in sub, where the service (008 CloudContext) reads it.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Cloud;

public sealed class CloudServer : IAsyncDisposable
{
    private static readonly string[] RequiredWsHeaders =
        ["de-solvelia-product", "de-solvelia-version", "de-solvelia-arch", "de-solvelia-machine-id"];

    private readonly HttpListener _listener = new();
    private readonly SymmetricSecurityKey _signingKey = new(RandomNumberGenerator.GetBytes(32));
    private readonly JsonWebTokenHandler _tokenHandler = new();
    private readonly ConcurrentQueue<JObject> _jobs = new();
    private readonly ConcurrentDictionary<WebSocket, SemaphoreSlim> _sockets = new();
    private readonly ConcurrentDictionary<string, DateTime> _devices = new();

    public string BaseUrl { get; }
    public string EnrollmentUrl => BaseUrl + "/enroll";
    public string RefreshUrl => BaseUrl + "/refresh";
    public string WebsocketUrl => BaseUrl + "/ws";
    public string JobsUrl => BaseUrl + "/jobs";

    /// <summary>
    /// Websocket messages are sent in frames of at most this many bytes.
    /// </summary>
    public int FrameSize { get; set; } = 4096;

    /// <summary>
    /// The headers of each accepted websocket connect, in order.
    /// </summary>
    public ConcurrentQueue<IReadOnlyDictionary<string, string>> WsConnects { get; } = new();

    /// <summary>
    /// The job results posted to /jobs, in order.
    /// </summary>
    public ConcurrentQueue<JObject> Results { get; } = new();

    private CloudServer(int port)
    {
        BaseUrl = $"http://127.0.0.1:{port}";
        _listener.Prefixes.Add(BaseUrl + "/");
    }

    /// <summary>
    /// Starts the server on a free loopback port.
    /// </summary>
    public static CloudServer Start()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        var server = new CloudServer(port);
        server._listener.Start();
        _ = server.AcceptLoopAsync();
        return server;
    }

    /// <summary>
    /// Queues a job and sends a notify naming the jobs url to every connected websocket.
    /// </summary>
    public async Task QueueJobAsync(string type, string module, string command, JObject data)
    {
        _jobs.Enqueue(new JObject
        {
            ["id"] = Guid.NewGuid().ToString(),
            ["type"] = type,
            ["module"] = module,
            ["command"] = command,
            ["payload"] = new JObject { ["data"] = data }
        });

        string notify = new JObject { ["type"] = "notify", ["payload"] = new JObject { ["url"] = JobsUrl } }.ToString(Formatting.None);
        foreach (var (socket, sendLock) in _sockets)
        {
            await SendFramedAsync(socket, sendLock, notify);
        }
    }

    /// <summary>
    /// Unenrolls the device a token of this server was issued to, as an admin does in the cloud.
    /// </summary>
    public void Unenroll(string rawToken)
    {
        _devices.TryRemove(new JsonWebToken(rawToken).Subject, out _);
    }

    private async Task SendFramedAsync(WebSocket socket, SemaphoreSlim sendLock, string message)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(message);
        await sendLock.WaitAsync();
        try
        {
            for (int offset = 0; offset < bytes.Length; offset += FrameSize)
            {
                int count = Math.Min(FrameSize, bytes.Length - offset);
                await socket.SendAsync(new ArraySegment<byte>(bytes, offset, count), WebSocketMessageType.Text,
                    offset + count >= bytes.Length, CancellationToken.None);
            }
        }
        finally
        {
            sendLock.Release();
        }
    }

    private async Task AcceptLoopAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }

            _ = HandleAsync(context);
        }
    }

    private async Task HandleAsync(HttpListenerContext context)
    {
        try
        {
            string route = $"{context.Request.HttpMethod} {context.Request.Url!.AbsolutePath}";
            switch (route)
            {
                case "POST /enroll": await EnrollAsync(context); break;
                case "POST /refresh": await RefreshAsync(context); break;
                case "GET /ws": await AcceptWebSocketAsync(context); break;
                case "GET /jobs": await HandOutJobAsync(context); break;
                case "POST /jobs": await TakeResultAsync(context); break;
                default: await ReplyAsync(context, HttpStatusCode.NotFound, "NOT_FOUND", route); break;
            }
        }
        catch (Exception ex)
        {
            try { await ReplyAsync(context, HttpStatusCode.InternalServerError, "SERVER_ERROR", ex.Message); }
            catch (Exception) { }
        }
    }

    private static async Task<JObject> ReadBodyAsync(HttpListenerContext context)
    {
        using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
        return JObject.Parse(await reader.ReadToEndAsync());
    }

    private static async Task ReplyAsync(HttpListenerContext context, HttpStatusCode status, JToken body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
        context.Response.StatusCode = (int)status;
        context.Response.ContentType = "application/json";
        await context.Response.OutputStream.WriteAsync(bytes);
        context.Response.Close();
    }

    /// <summary>
    /// Error answers have the shape of the client's EnrollmentDTO: name, code and message.
    /// </summary>
    private static Task ReplyAsync(HttpListenerContext context, HttpStatusCode status, string name, string message) =>
        ReplyAsync(context, status, new JObject { ["name"] = name, ["code"] = ((int)status).ToString(), ["message"] = message });

    private string IssueToken(string device, string use, TimeSpan lifetime)
    {
        return _tokenHandler.CreateToken(new SecurityTokenDescriptor
        {
            Claims = new Dictionary<string, object>
            {
                ["sub"] = device, ["use"] = use, ["jti"] = Guid.NewGuid().ToString()
            },
            Expires = DateTime.UtcNow.Add(lifetime),
            SigningCredentials = new SigningCredentials(_signingKey, SecurityAlgorithms.HmacSha256)
        });
    }

    private Task ReplyTokensAsync(HttpListenerContext context, string device, string name) =>
        ReplyAsync(context, HttpStatusCode.OK, new JObject
        {
            ["name"] = name,
            ["code"] = "200",
            ["message"] = string.Empty,
            ["data"] = new JObject
            {
                ["accessToken"] = IssueToken(device, "access", TimeSpan.FromMinutes(15)),
                ["refreshToken"] = IssueToken(device, "refresh", TimeSpan.FromDays(30))
            }
        });

    /// <summary>
    /// The claims of a token this server signed for the given use, or null.
    /// </summary>
    private async Task<IDictionary<string, object>?> ValidateAsync(string? rawToken, string use)
    {
        if (string.IsNullOrEmpty(rawToken))
        {
            return null;
        }

        var result = await _tokenHandler.ValidateTokenAsync(rawToken, new TokenValidationParameters
        {
            IssuerSigningKey = _signingKey,
            ValidateIssuer = false,
            ValidateAudience = false,
            ValidateLifetime = true
        });

        if (!result.IsValid || !result.Claims.TryGetValue("use", out object? tokenUse) || tokenUse?.ToString() != use)
        {
            return null;
        }

        return result.Claims;
    }

    private Task<IDictionary<string, object>?> ValidateBearerAsync(HttpListenerContext context)
    {
        string? authorization = context.Request.Headers["Authorization"];
        return authorization?.StartsWith("Bearer ", StringComparison.Ordinal) == true
            ? ValidateAsync(authorization["Bearer ".Length..], "access")
            : Task.FromResult<IDictionary<string, object>?>(null);
    }

    /// <summary>
    /// Takes an enrollment token that carries a tenant (sub), a licence (sp.license_name) and an
    /// exp in the future; anything else is refused with 403.
    /// </summary>
    private async Task EnrollAsync(HttpListenerContext context)
    {
        JObject body = await ReadBodyAsync(context);
        string rawToken = body.Value<string>("enrollmentToken") ?? string.Empty;

        JsonWebToken enrollmentToken;
        try
        {
            enrollmentToken = new JsonWebToken(rawToken);
        }
        catch (Exception)
        {
            await ReplyAsync(context, HttpStatusCode.Forbidden, "ENROLLMENT_REFUSED", "Enrollment token cannot be read.");
            return;
        }

        enrollmentToken.TryGetPayloadValue("sp.license_name", out string? licenseName);
        if (string.IsNullOrWhiteSpace(licenseName))
        {
            await ReplyAsync(context, HttpStatusCode.Forbidden, "ENROLLMENT_REFUSED", "No licence.");
            return;
        }

        if (string.IsNullOrEmpty(enrollmentToken.Subject) || enrollmentToken.ValidTo <= DateTime.UtcNow)
        {
            await ReplyAsync(context, HttpStatusCode.Forbidden, "ENROLLMENT_REFUSED", "Enrollment token expired or without tenant.");
            return;
        }

        string device = Guid.NewGuid().ToString();
        _devices[device] = DateTime.UtcNow;
        await ReplyTokensAsync(context, device, "ENROLLED");
    }

    private async Task RefreshAsync(HttpListenerContext context)
    {
        JObject body = await ReadBodyAsync(context);
        var claims = await ValidateAsync(body.Value<string>("refreshToken"), "refresh");

        if (claims is null)
        {
            await ReplyAsync(context, HttpStatusCode.Unauthorized, "INVALID_TOKEN", "Refresh token is invalid or expired.");
            return;
        }

        string device = claims["sub"].ToString()!;
        if (!_devices.ContainsKey(device))
        {
            await ReplyAsync(context, HttpStatusCode.Forbidden, "CLIENT_UNENROLLED", "The device is not enrolled.");
            return;
        }

        await ReplyTokensAsync(context, device, "REFRESHED");
    }

    private async Task AcceptWebSocketAsync(HttpListenerContext context)
    {
        var headers = RequiredWsHeaders.ToDictionary(name => name, name => context.Request.Headers[name] ?? string.Empty);

        if (!context.Request.IsWebSocketRequest
            || headers.Values.Any(string.IsNullOrEmpty)
            || await ValidateBearerAsync(context) is null)
        {
            await ReplyAsync(context, HttpStatusCode.Unauthorized, "UNAUTHORIZED", "Headers or access token missing or invalid.");
            return;
        }

        headers["Authorization"] = context.Request.Headers["Authorization"]!;
        WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
        _sockets[socket] = new SemaphoreSlim(1, 1);
        WsConnects.Enqueue(headers);

        // Reads until the client closes; what the client sends (its events) is not kept.
        var buffer = new byte[4096];
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            _sockets.TryRemove(socket, out _);
            socket.Dispose();
        }
    }

    private async Task HandOutJobAsync(HttpListenerContext context)
    {
        if (await ValidateBearerAsync(context) is null)
        {
            await ReplyAsync(context, HttpStatusCode.Unauthorized, "UNAUTHORIZED", "Access token missing or invalid.");
        }
        else if (_jobs.TryDequeue(out JObject? job))
        {
            await ReplyAsync(context, HttpStatusCode.OK, job);
        }
        else
        {
            await ReplyAsync(context, HttpStatusCode.NotFound, "NO_JOB", "No job left.");
        }
    }

    private async Task TakeResultAsync(HttpListenerContext context)
    {
        if (await ValidateBearerAsync(context) is null)
        {
            await ReplyAsync(context, HttpStatusCode.Unauthorized, "UNAUTHORIZED", "Access token missing or invalid.");
            return;
        }

        Results.Enqueue(await ReadBodyAsync(context));
        await ReplyAsync(context, HttpStatusCode.OK, new JObject());
    }

    public async ValueTask DisposeAsync()
    {
        foreach (var socket in _sockets.Keys)
        {
            socket.Abort();
        }

        _listener.Close();
        await Task.CompletedTask;
    }
}

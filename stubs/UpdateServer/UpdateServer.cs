// Stands in for the Solvelia update server that the auto-updater (015) asks at its UpdateUrl.
// Serves <checksum>/VERSION, <checksum>/sha1sums.txt and the files that list names from a folder
// (<folder>/<checksum>/<file>) on loopback over HTTP, with Content-Length on each file and the
// sp-server-status-message header on a miss, as the updater's version and download code read them.
using System.Net;
using System.Net.Sockets;

namespace Stubs.Update;

public sealed class UpdateServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly string _folder;

    /// <summary>
    /// The base address to give the updater as its update URL.
    /// </summary>
    public string Url { get; }

    public UpdateServer(string folder)
    {
        _folder = Path.GetFullPath(folder) + Path.DirectorySeparatorChar;

        using var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        Url = $"http://127.0.0.1:{port}/";
        _listener.Prefixes.Add(Url);
        _listener.Start();
        _ = ServeAsync();
    }

    private async Task ServeAsync()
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

            await ServeFileAsync(context);
        }
    }

    private async Task ServeFileAsync(HttpListenerContext context)
    {
        using var response = context.Response;
        var relativePath = Uri.UnescapeDataString(context.Request.Url!.AbsolutePath).TrimStart('/');
        var path = Path.GetFullPath(Path.Combine(_folder, relativePath));

        if (!path.StartsWith(_folder, StringComparison.Ordinal) || !File.Exists(path))
        {
            response.StatusCode = (int)HttpStatusCode.NotFound;
            response.Headers["sp-server-status-message"] = $"'{relativePath}' not found.";
            return;
        }

        var content = await File.ReadAllBytesAsync(path);
        response.ContentLength64 = content.Length;
        await response.OutputStream.WriteAsync(content);
    }

    public void Dispose()
    {
        _listener.Close();
    }
}

/*
 * Handles a pipe request to open a web-authentication URL in the user's default browser. The
 * payload is deserialized to WebAuthConnectionInfo, and the URL is validated and passed to the
 * shell. If any step fails, a warning is logged and the associated connection is asked to
 * disconnect.
 */
using System.Diagnostics;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Structs;

namespace Solvelia.SSLVPN.Core.Commands.Client;

internal class OpenDefaultBrowserCommand : PipeCommandBase, IPipeCommand
{
    private readonly IClientLogger _logger;
    private readonly IConnectionHandler _connectionHandler;

    public OpenDefaultBrowserCommand(IClientLogger clientLogger, IConnectionHandler connectionHandler)
    {
        _logger = clientLogger;
        _connectionHandler = connectionHandler;
    }

    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        try
        {
            var connectionInfo = ReceiveHandler.Handle<WebAuthConnectionInfo>(((PipeCommand.Payload<object>)pipeCommand.DataObject).Data);
            ArgumentNullException.ThrowIfNull(connectionInfo.Url, nameof(WebAuthConnectionInfo.Url));
            ArgumentNullException.ThrowIfNull(connectionInfo.Connection, nameof(WebAuthConnectionInfo.Connection));

            // Only absolute http or https URLs pass. Relative paths and other schemes such as file
            // are rejected before anything is started.
            if (!Uri.TryCreate(connectionInfo.Url, UriKind.Absolute, out Uri? browserUri)
                || (browserUri.Scheme != Uri.UriSchemeHttp && browserUri.Scheme != Uri.UriSchemeHttps))
            {
                throw new ArgumentException("Url must be an absolute http or https address.", nameof(WebAuthConnectionInfo.Url));
            }

            // UseShellExecute lets the OS open the URL with its registered default handler instead
            // of running it as a program.
            Process.Start(new ProcessStartInfo()
            {
                FileName = browserUri.AbsoluteUri,
                UseShellExecute = true
            });
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to open default browser, exception '{ex}'", ex.Message);
            TryDisconnect(pipeCommand);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Deserializes the payload again because the first attempt may have failed before
    /// connectionInfo existed. The disconnect task is discarded without awaiting, so only errors
    /// thrown before it starts reach this catch.
    /// </summary>
    private void TryDisconnect(PipeCommand pipeCommand)
    {
        try
        {
            var connectionInfo = ReceiveHandler.Handle<WebAuthConnectionInfo>(((PipeCommand.Payload<object>)pipeCommand.DataObject).Data);
            Connection connection = connectionInfo.Connection.ToConnection();
            // The status is set to Disconnected on the local copy before it is passed to the
            // handler.
            connection.Status = ConnectionStatus.Disconnected;
            _ = _connectionHandler.DisconnectFromAsync(connection);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to disconnect connection while failed to open browser, exception '{ex}'", ex.Message);
        }
    }
}

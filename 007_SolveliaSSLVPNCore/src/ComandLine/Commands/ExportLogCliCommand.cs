/*
 * Exports the log database to a timestamped file in a directory given on the command line, then
 * shuts down. Execute validates the directory, registers for the export result events and starts
 * the export. Whichever of the success or error events fires first unregisters both and exits with
 * code 0 or 1.
 */
using System.Text;

using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;

internal class ExportLogCliCommand : CliCommandBase, ICliCommand
{
    private readonly ILogger _logger;
    private readonly IDatabaseHandler _databaseHandler;

    public ExportLogCliCommand(ILoggerFactory loggerFactory, IDatabaseHandler databaseHandler)
    {
        _logger = loggerFactory.CreateLogger<ExportLogCliCommand>();
        _databaseHandler = databaseHandler;
    }

    private void RegisterEvents()
    {
        _databaseHandler.ExportReceivedEvent += OnExportReceived;
        _databaseHandler.ExportErrorEvent += OnExportError;
    }

    private void UntergisterEvents()
    {
        _databaseHandler.ExportReceivedEvent -= OnExportReceived;
        _databaseHandler.ExportErrorEvent -= OnExportError;
    }

    private void OnExportReceived(string message, int logsCount)
    {
        UntergisterEvents();
        _logger.LogInformation("{message}", message);
        CloseApplication(0);
    }

    private void OnExportError()
    {
        UntergisterEvents();
        _logger.LogError("Failed export logs");
        CloseApplication(1);
    }

    public bool CanExecute() => IsAdmin;

    public async Task Execute(CliOptions cliOption)
    {
        string? fileName = Encoding.UTF8.GetString(cliOption.Value0);

        // Both checks throw to the caller before any event is registered, so a bad path leaves no
        // handler attached.
        if (string.IsNullOrEmpty(fileName))
        {
            throw new InvalidOperationException("Log path was not provided");
        }

        if (!Directory.Exists(fileName))
        {
            throw new InvalidOperationException($"Directory '{fileName}' does not exists");
        }

        string? dir = fileName;
        // The value must be an existing directory. The file name is 'sp_ssl_vpn-', then the
        // current UTC Unix time in seconds, then '.log'.
        fileName = Path.Combine(dir, $"sp_ssl_vpn-{DateTimeOffset.UtcNow.ToUnixTimeSeconds()}.log");

        // Events are attached before the export starts, so a result raised during HandleExport is
        // not missed.
        RegisterEvents();
        await _databaseHandler.HandleExport(fileName);
    }
}

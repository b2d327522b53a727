using Solvelia.SSLVPN.Logging.DTOs;

namespace Solvelia.SSLVPN.Core;

/// <summary>
/// Exports the log to a file and copies it to the clipboard.
/// </summary>
public interface IDatabaseHandler
{
    public event Action? ExportErrorEvent;
    public event Action<string, int>? ExportReceivedEvent;
    public event Action? CopyErrorEvent;
    public event Action<IEnumerable<string>>? CopyReceivedEvent;

    public Task HandleExport(string path);
    public Task GetExportDataAsync(IEnumerable<LogDTO> logDataList);
    public Task HandleCopyToClipboard();
    public Task GetCopyDataAsync(IEnumerable<LogDTO> logDataList);
}

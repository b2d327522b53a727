/*
 * Holds the most recently loaded client log list and raises ClientLogLoaded each time one is set.
 */
using Solvelia.SSLVPN.Logging.DTOs;

namespace Solvelia.SSLVPN.Worker.Stores;

internal class TemporaryStore
{
    private List<LogDTO> _loadedClientLog = [];
    public event Action? ClientLogLoaded;

    public IEnumerable<LogDTO> LoadedClientLog => _loadedClientLog;

    public void InitializeClientLog(List<LogDTO> clientLogs)
    {
        // The previous list is cleared unless the same instance is passed again; the new list is
        // then kept by reference, not copied.
        if (!ReferenceEquals(_loadedClientLog, clientLogs))
            _loadedClientLog.Clear();
        _loadedClientLog = clientLogs;
        ClientLogLoaded?.Invoke();
    }
}

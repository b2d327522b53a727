namespace Solvelia.SSLVPN.Core.Commands.Connections;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core.Stores;

/// <summary>
/// Wird Aufgerufen wenn System VPN Verbindungen geholt wurden und im ViewModell gesammelt
/// </summary>
internal class SystemConnectionsLoadedCommand(IConnectionStore _connectionStore) : PipeCommandBase
{
    /// <summary>
    /// Selects the first connection, or null when the store is empty; any exception is ignored so
    /// the loaded event still fires.
    /// </summary>
    private void UpdateSelectedConnection()
    {
        try
        {
            _connectionStore.SelectedConnection = _connectionStore.Connections.FirstOrDefault();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Selection is set before the event so handlers see it already updated.
    /// </summary>
    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        UpdateSelectedConnection();

        await _connectionStore.InvokeSystemConnectionsLoadedEvent();
    }
}

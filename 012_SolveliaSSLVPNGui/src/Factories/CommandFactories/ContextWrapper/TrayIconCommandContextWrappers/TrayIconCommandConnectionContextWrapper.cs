namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.TrayIconCommandContextWrappers;

using Core;
using Core.Stores;

/// <summary>
///  TrayIcon-ContextMenu-Commands Connection-Context-Wrapper
/// </summary>
internal class TrayIconCommandConnectionContextWrapper
{
    /// <summary>
    /// Constructor TrayIcon-ContextMenu-Commands Connection-Context-Wrapper
    /// </summary>
    /// <param name="connectionStore">Connectionstore</param>
    /// <param name="connectionHandler">ConnectionHandler</param>
    public TrayIconCommandConnectionContextWrapper(IConnectionStore connectionStore, IConnectionHandler connectionHandler)
    {
        // This holds the connection store and handler for tray commands. References are stored as
        // given, with no null check, and both properties stay settable after construction.
        this.ConnectionStore = connectionStore;
        this.ConnectionHandler = connectionHandler;
    }

    /// <summary>
    /// Gets or sets the connection store.
    /// </summary>
    public IConnectionStore ConnectionStore { get; set; }

    /// <summary>
    /// Gets or sets the connection handler.
    /// </summary>
    public IConnectionHandler ConnectionHandler { get; set; }
}

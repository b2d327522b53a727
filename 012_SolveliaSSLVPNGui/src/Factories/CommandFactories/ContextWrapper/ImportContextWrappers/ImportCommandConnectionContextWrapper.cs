namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.ImportContextWrappers;

using Core;
using Core.Stores;

/// <summary>
///  ConnectionCommand-Connection-Context-Wrapper
/// </summary>
internal class ImportCommandConnectionContextWrapper
{
    /// <summary>
    /// Constructor ConnectionCommand-Connection-Context-Wrapper
    /// </summary>
    /// <param name="connectionStore">Connectionstore</param>
    /// <param name="connectionHandler">ConnectionHandler</param>
    public ImportCommandConnectionContextWrapper(IConnectionStore connectionStore, IConnectionHandler connectionHandler)
    {
        // This holds the connection store and handler for import commands. Both are stored as
        // given, with no null check, and remain settable after construction.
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

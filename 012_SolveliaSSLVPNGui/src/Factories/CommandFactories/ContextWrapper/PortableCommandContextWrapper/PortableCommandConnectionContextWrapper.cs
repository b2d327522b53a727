namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.PortableCommandContextWrapper;

using Core;
using Core.Stores;

/// <summary>
/// Portable Commands Connection-Context-Wrapper
/// </summary>
internal class PortableCommandConnectionContextWrapper
{
    /// <summary>
    /// Constructor Portable Commands Connection-Context-Wrapper
    /// </summary>
    /// <param name="connectionStore">Connectionstore</param>
    /// <param name="connectionHandler">ConnectionHandler</param>
    public PortableCommandConnectionContextWrapper(IConnectionStore connectionStore, IConnectionHandler connectionHandler)
    {
        // This has the same shape as the tray, import, home page, guided and editor connection
        // wrappers. The types are distinct, so one cannot be passed where another is expected.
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

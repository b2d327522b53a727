namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommanContextWrappers;

using Core;
using Core.Stores;

/// <summary>
/// HomePage Connection-Context-Wrapper
/// </summary>
public class HomePageCommandConnetionContextWrapper
{
    /// <summary>
    /// Constructor HomePage Connection-Context-Wrapper
    /// </summary>
    /// <param name="connectionStore">Connectionstore</param>
    /// <param name="connectionHandler">ConnectionHandler</param>
    public HomePageCommandConnetionContextWrapper(IConnectionStore connectionStore, IConnectionHandler connectionHandler)
    {
        // This class is public, unlike the tray and import connection wrappers, which are
        // internal. Both references are kept as given and may be replaced through the setters.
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

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.EditorCommandContextWrappers;

using Core;
using Core.Stores;

/// <summary>
/// Editor Connection-Context-Wrapper
/// </summary>
public class EditorCommandConnectionContextWrapper
{
    /// <summary>
    /// Constructor Editor Connection-Context-Wrapper
    /// </summary>
    /// <param name="connectionStore">Connectionstore</param>
    /// <param name="connectionHandler">ConnectionHandler</param>
    public EditorCommandConnectionContextWrapper(IConnectionStore connectionStore, IConnectionHandler connectionHandler)
    {
        // This public holder carries the connection store and handler for editor commands. Both
        // references are stored unchanged and stay settable.
        this.ConnectionStore = connectionStore;
        this.ConnectionHandler = connectionHandler;
    }

    /// <summary>
    /// Gets or sets the connection store.
    /// </summary>
    public IConnectionStore ConnectionStore { get; set; }

    /// <summary>
    ///  Gets or sets the connection handler.
    /// </summary>
    public IConnectionHandler ConnectionHandler { get; set; }
}

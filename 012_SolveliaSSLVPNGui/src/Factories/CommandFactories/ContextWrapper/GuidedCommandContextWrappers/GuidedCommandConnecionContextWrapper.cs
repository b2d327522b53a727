namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.GuidedCommandContextWrappers;

using Core;
using Core.Stores;

/// <summary>
/// Guided-Command-Connection-Context-Wrapper
/// </summary>
internal class GuidedCommandConnecionContextWrapper
{
    /// <summary>
    /// Constructor Guided-Command-Connection-Context-Wrapper
    /// </summary>
    /// <param name="connectionStore">Connectionstore</param>
    /// <param name="connectionHandler">ConnectionHandler</param>
    public GuidedCommandConnecionContextWrapper(IConnectionStore connectionStore, IConnectionHandler connectionHandler)
    {
        // This is the same connection store and handler pair as the other connection wrappers,
        // kept internal. References are stored as given and are not checked for null.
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

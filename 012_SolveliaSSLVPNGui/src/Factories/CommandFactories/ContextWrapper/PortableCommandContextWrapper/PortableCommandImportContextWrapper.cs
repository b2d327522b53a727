namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.PortableCommandContextWrapper;

using Core;
using Core.Stores;
using Logging.Loggers;
using Stores;

/// <summary>
/// Portable Commands Import-Context-Wrapper
/// </summary>
internal class PortableCommandImportContextWrapper
{
    /// <summary>
    /// Constructor Portable Commands Import-Context-Wrapper
    /// </summary>
    /// <param name="clientLogger">ILogger</param>
    /// <param name="portableStore">PortableStore</param>
    /// <param name="appSettingsHandler">AppSettingsHandler</param>
    /// <param name="applicationStore">ApplicationStore</param>
    public PortableCommandImportContextWrapper(
        IClientLogger clientLogger,
        IPortableStore portableStore,
        IAppSettingsHandler appSettingsHandler,
        ApplicationStore applicationStore)
    {
        // This bundles the logger, portable store, settings handler and application store for
        // portable import commands. The four parameters have distinct types, so the compiler
        // rejects a misordered call. References are kept as given, without null checks.
        this.ClientLogger = clientLogger;
        this.PortableStore = portableStore;
        this.AppSettingsHandler = appSettingsHandler;
        this.ApplicationStore = applicationStore;
    }

    /// <summary>
    /// Gets or sets the client logger.
    /// </summary>
    public IClientLogger ClientLogger { get; set; }

    /// <summary>
    /// Gets or sets the portable store.
    /// </summary>
    public IPortableStore PortableStore { get; set; }

    /// <summary>
    /// Gets or sets the application settings handler.
    /// </summary>
    public IAppSettingsHandler AppSettingsHandler { get; set; }

    /// <summary>
    /// Gets or sets the application store.
    /// </summary>
    public ApplicationStore ApplicationStore { get; set; }
}

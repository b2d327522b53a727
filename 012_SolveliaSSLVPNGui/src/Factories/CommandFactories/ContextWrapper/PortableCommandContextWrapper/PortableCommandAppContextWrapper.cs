namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.PortableCommandContextWrapper;

using Core;
using Core.Portable.Handler;
using Stores;

/// <summary>
/// Portable Commands App-Context-Wrapper
/// </summary>
internal class PortableCommandAppContextWrapper
{
    /// <summary>
    /// Constructor Portable Commands App-Context-Wrapper
    /// </summary>
    /// <param name="appSettingsHandler">AppSettingsHandler</param>
    /// <param name="portableAppFunctionsHandler">PortableAppFunctionsHandler</param>
    /// <param name="applicationStore">ApplicationStore</param>
    public PortableCommandAppContextWrapper(
        IAppSettingsHandler appSettingsHandler,
        IPortableAppFunctionsHandler portableAppFunctionsHandler,
        ApplicationStore applicationStore)
    {
        // This groups the settings handler, the portable function handler and the application
        // store for portable commands. All three are stored as given, and null is not rejected
        // here, so a missing dependency shows up only when a command reads the property.
        this.AppSettingsHandler = appSettingsHandler;
        this.PortableAppFunctionsHandler = portableAppFunctionsHandler;
        this.ApplicationStore = applicationStore;
    }

    /// <summary>
    /// Gets or sets the application settings handler.
    /// </summary>
    public IAppSettingsHandler AppSettingsHandler { get; set; }

    /// <summary>
    /// Gets or sets the portable application functions handler.
    /// </summary>
    public IPortableAppFunctionsHandler PortableAppFunctionsHandler { get; set; }

    /// <summary>
    /// Gets or sets the application store.
    /// </summary>
    public ApplicationStore ApplicationStore { get; set; }
}

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.TrayIconCommandContextWrappers;

using Core.Aggregates;
using Navigators;

/// <summary>
///  TrayIcon-ContextMenu-Commands Navigation-Context-Wrapper
/// </summary>
internal class TrayIconCommandNavigationContextWrapper
{
    /// <summary>
    /// Constructor TrayIcon-ContextMenu-Commands Navigation-Context-Wrapper
    /// </summary>
    /// <param name="mainLayoutNavigator">MainLayouNavigation-Link.</param>
    /// <param name="openPinModalNavigator">OpenPinModal-Link.</param>
    /// <param name="openCredentialsModalNavigator">OpenCredentialsModal-Link.</param>
    /// <param name="pinCreateModalNavigator"> <see cref="IParameterNavigator{PinCreateModal}"/>.</param>
    /// <param name="undefinedCredentialsNavigator">UndefinedCredentialsModal-Link.</param>
    public TrayIconCommandNavigationContextWrapper(
        INavigator mainLayoutNavigator,
        IParameterNavigator<ConnectionObject> openPinModalNavigator,
        IParameterNavigator<ConnectionObject> openCredentialsModalNavigator,
        IParameterNavigator<ConnectionObject> pinCreateModalNavigator,
        IParameterNavigator<ConnectionObject> undefinedCredentialsNavigator)
    {
        // Four of the five arguments share the type IParameterNavigator<ConnectionObject>, so the
        // compiler cannot catch a swapped pair. Callers must pass them in the declared order: pin,
        // credentials, pin create, undefined credentials. The home page connect wrapper uses a
        // different order, with credentials before pin.
        this.MainLayoutNavigator = mainLayoutNavigator;
        this.OpenPinModalNavigator = openPinModalNavigator;
        this.OpenCredentialsModalNavigator = openCredentialsModalNavigator;
        this.PinCreateModalNavigator = pinCreateModalNavigator;
        // Every navigator is stored as given, and none is checked for null.
        this.UndefinedCredentialsNavigator = undefinedCredentialsNavigator;
    }

    /// <summary>
    /// Gets or sets the MainLayoutNavigator.
    /// </summary>
    public INavigator MainLayoutNavigator { get; set; }

    /// <summary>
    /// Gets or sets the OpenPinModalNavigator.
    /// </summary>
    public IParameterNavigator<ConnectionObject> OpenPinModalNavigator { get; set; }

    /// <summary>
    /// Gets or sets the OpenCredentialsModalNavigator.
    /// </summary>
    public IParameterNavigator<ConnectionObject> OpenCredentialsModalNavigator { get; set; }

    /// <summary>
    /// Gets or sets the PinCreateModalNavigator.
    /// </summary>
    public IParameterNavigator<ConnectionObject> PinCreateModalNavigator { get; set; }

    /// <summary>
    /// Gets or sets the UndefinedCredentialsModalNavigator.
    /// </summary>
    public IParameterNavigator<ConnectionObject> UndefinedCredentialsNavigator { get; set; }
}

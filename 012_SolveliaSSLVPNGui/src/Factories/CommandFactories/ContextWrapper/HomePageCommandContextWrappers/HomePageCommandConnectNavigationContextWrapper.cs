namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;

using Core.Aggregates;
using Navigators;

/// <summary>
/// Connect-Navigation-Context-Wrapper
/// </summary>
public class HomePageCommandConnectNavigationContextWrapper
{
    /// <summary>
    /// Constructor Connect-Navigation-Context-Wrapper
    /// </summary>
    /// <param name="mainLayoutNavigator">MainLayouNavigation-Link.</param>
    /// <param name="openCredentialsModalNavigator">OpenCredentialsModal-Link.</param>
    /// <param name="pinModalnavigator">OpenPinModal-Link.</param>
    /// <param name="pinCreateModalNavigator"> <see cref="IParameterNavigator{PinCreateModal}"/></param>
    /// <param name="undefinedCredentialsNavigator">UndefinedCredentialsModal-Link.</param>
    public HomePageCommandConnectNavigationContextWrapper(
        INavigator mainLayoutNavigator,
        IParameterNavigator<ConnectionObject> openCredentialsModalNavigator,
        IParameterNavigator<ConnectionObject> pinModalnavigator,
        IParameterNavigator<ConnectionObject> pinCreateModalNavigator,
        IParameterNavigator<ConnectionObject> undefinedCredentialsNavigator)
    {
        // Four parameters share IParameterNavigator<ConnectionObject>, so only position tells them
        // apart. The order here is credentials, pin, pin create, undefined credentials. The tray
        // navigation wrapper puts pin before credentials, so a call moved between the two must
        // reorder its arguments.
        this.MainLayoutNavigator = mainLayoutNavigator;
        this.OpenCredentialsModalNavigator = openCredentialsModalNavigator;
        this.PinModalnavigator = pinModalnavigator;
        this.PinCreateModalNavigator = pinCreateModalNavigator;
        // All five navigators are stored as given, and none is checked for null.
        this.UndefinedCredentialsNavigator = undefinedCredentialsNavigator;
    }

    /// <summary>
    /// Gets or sets the MainLayoutNavigator.
    /// </summary>
    public INavigator MainLayoutNavigator { get; set; }

    /// <summary>
    /// Gets or sets the OpenCredentialsModalNavigator.
    /// </summary>
    public IParameterNavigator<ConnectionObject> OpenCredentialsModalNavigator { get; set; }

    /// <summary>
    /// Gets or sets the OpenPinModalNavigator.
    /// </summary>
    public IParameterNavigator<ConnectionObject> PinModalnavigator { get; set; }

    /// <summary>
    /// Gets or sets the PinCreateModalNavigator. <see cref="IParameterNavigator{PinCreateModal}"/>
    /// </summary>
    public IParameterNavigator<ConnectionObject> PinCreateModalNavigator { get; set; }

    /// <summary>
    /// Gets or sets the UndefinedCredentialsModalNavigator.
    /// </summary>
    public IParameterNavigator<ConnectionObject> UndefinedCredentialsNavigator { get; set; }
}

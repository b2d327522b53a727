namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;

using Core.Aggregates;
using Navigators;

/// <summary>
/// Exclude-Navigation-Context-Wrapper
/// </summary>
public class HomePageCommandExcludeNavigationContextWrapper
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HomePageCommandExcludeNavigationContextWrapper"/> class.
    /// </summary>
    /// <param name="homePageNavigator">MainLayouNavigation-Link.</param>
    /// <param name="modalNavigator"> openModal-Link <see cref="IParameterNavigator{T}"/>.</param>
    /// <param name="locationWarningNavigator"> <see cref="IParameterNavigator{T}"/>.</param>
    public HomePageCommandExcludeNavigationContextWrapper(
        INavigator homePageNavigator,
        IParameterNavigator<ConnectionObject> modalNavigator,
        IParameterNavigator<ConnectionObject> locationWarningNavigator)
    {
        // The modal and location warning navigators share IParameterNavigator<ConnectionObject>,
        // so swapping them still compiles. Keep the modal navigator second and the location
        // warning navigator third. Apart from that extra navigator, this matches the exclude IPs
        // wrapper.
        this.HomePageNavigator = homePageNavigator;
        this.ModalNavigator = modalNavigator;
        this.LocationWarningNavigator = locationWarningNavigator;
    }

    /// <summary>
    /// Gets or sets the homePageNavigator.
    /// </summary>
    public INavigator HomePageNavigator { get; set; }

    /// <summary>
    /// Gets or sets the modal navigator.
    /// </summary>
    public IParameterNavigator<ConnectionObject> ModalNavigator { get; set; }

    /// <summary>
    /// Gets or sets the location warning navigator <see cref="IParameterNavigator{T}"/>.
    /// </summary>
    public IParameterNavigator<ConnectionObject> LocationWarningNavigator { get; set; }
}

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;

using Core.Aggregates;
using Navigators;

/// <summary>
/// ExcludeIPSCommand-Navigation-Context-Wrapper
/// </summary>
public class HomePageCommandExcludeIPsNavigationContextWrapper
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HomePageCommandExcludeIPsNavigationContextWrapper"/> class.
    /// </summary>
    /// <param name="homePageNavigator">MainLayouNavigation-Link.</param>
    /// <param name="modalNavigator"> openModal-Link <see cref="IParameterNavigator{T}"/>.</param>
    public HomePageCommandExcludeIPsNavigationContextWrapper(INavigator homePageNavigator, IParameterNavigator<ConnectionObject> modalNavigator)
    {
        // The home page navigator is a plain INavigator, while the modal navigator is
        // parameterised by ConnectionObject. References are stored as given, without null checks.
        this.HomePageNavigator = homePageNavigator;
        this.ModalNavigator = modalNavigator;
    }

    /// <summary>
    /// Gets or sets the homePageNavigator.
    /// </summary>
    public INavigator HomePageNavigator { get; set; }

    /// <summary>
    /// Gets or sets the modal navigator.
    /// </summary>
    public IParameterNavigator<ConnectionObject> ModalNavigator { get; set; }
}

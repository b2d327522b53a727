namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.EditorCommandContextWrappers;

using Gui.States;
using Navigators;

/// <summary>
/// ErrorModalCommand Contextwrapper
/// </summary>
public class EditorCommandErrorModalContextWrapper
{
    /// <summary>
    ///  ErrorModalCommand Contextwrapper
    /// </summary>
    /// <param name="homePageState">Homepagestate</param>
    /// <param name="errorNavigator">Errornavigator</param>
    public EditorCommandErrorModalContextWrapper(HomePageState homePageState, INavigator errorNavigator)
    {
        // This pairs HomePageState with an error navigator. Both are stored as given, without null
        // checks, and stay settable after construction.
        this.HomePageState = homePageState;
        this.ErrorNavigator = errorNavigator;
    }

    /// <summary>
    /// Gets or sets the HomePageState.
    /// </summary>
    public HomePageState HomePageState { get; set; }

    /// <summary>
    /// Gets or sets the ErrorNavigator.
    /// </summary>
    public INavigator ErrorNavigator { get; set; }
}

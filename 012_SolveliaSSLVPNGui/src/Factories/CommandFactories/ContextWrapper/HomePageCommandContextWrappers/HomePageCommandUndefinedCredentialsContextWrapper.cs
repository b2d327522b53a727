namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;

using Gui.States;
using Navigators;
using Pages.Home;

/// <summary>
///   UndefinedCredentialsContextWrapper for HomePageCommandFactory.
/// </summary>
internal class HomePageCommandUndefinedCredentialsContextWrapper
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HomePageCommandUndefinedCredentialsContextWrapper" /> class.
    /// </summary>
    /// <param name="homePageState">The home page state.</param>
    /// <param name="modalVm">The modal vm.</param>
    /// <param name="openSuccessModalNavigator">The open success modal navigator.</param>
    /// <param name="isCancel">The is cancel.</param>
    /// <param name="executingException">The executing exception.</param>
    public HomePageCommandUndefinedCredentialsContextWrapper(
        HomePageState homePageState,
        UndefinedCredentialsModalVm modalVm,
        INavigator openSuccessModalNavigator,
        bool isCancel,
        Action<Exception> executingException)
    {
        // This bundles the state, the modal view model, a success navigator, a cancel flag and an
        // exception callback for the undefined credentials flow.
        this.HomePageState = homePageState;
        this.ModalVm = modalVm;
        this.OpenSuccessModalNavigator = openSuccessModalNavigator;
        // IsCancel is a bool copied at construction. Later changes to the caller's variable do not
        // reach it; only assignments to the property do.
        this.IsCancel = isCancel;
        // ExecutingException is a callback, not a captured exception.
        this.ExecutingException = executingException;
    }

    /// <summary>
    /// Gets or sets the home page state.
    /// </summary>
    public HomePageState HomePageState { get; set; }

    /// <summary>
    /// Gets or sets the modal vm.
    /// </summary>
    internal UndefinedCredentialsModalVm ModalVm { get; set; }

    /// <summary>
    /// Gets or sets the open success modal navigator.
    /// </summary>
    public INavigator OpenSuccessModalNavigator { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is cancel.
    /// </summary>
    public bool IsCancel { get; set; }

    /// <summary>
    /// Gets or sets the executing exception.
    /// </summary>
    public Action<Exception> ExecutingException { get; set; }
}

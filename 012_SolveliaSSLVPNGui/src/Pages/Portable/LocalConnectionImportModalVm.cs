/*
 * View model for the local connection import modal: its submit and cancel commands are both built
 * by factory delegates that receive the shared HomePageState and this class's exception callback.
 * A failure from either command records the error on the home page state, runs the main layout
 * navigator, then logs the message.
 */
using System;
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Logging.Loggers;

namespace Solvelia.SSLVPN.Gui.Pages.Portable;

internal class LocalConnectionImportModalVm : VmBase
{
    #region Private Properties

    private readonly IClientLogger _logger;
    private readonly HomePageState _homePageState;
    private readonly INavigator _mainLayoutNavigator;

    #endregion

    #region Commands

    public ICommand SubmitCommand { get; }
    public ICommand CancelCommand { get; }

    #endregion

    public LocalConnectionImportModalVm(
        IClientLogger logger,
        HomePageState homePageState,
        CreateCommand<HomePageState> submitCommand,
        CreateCommand<HomePageState> cancelCommand,
        INavigator mainLayoutNavigator)
    {
        _logger = logger;

        _homePageState       = homePageState;
        SubmitCommand        = submitCommand.Invoke(homePageState, ExceptionCallback);
        CancelCommand        = cancelCommand.Invoke(homePageState, ExceptionCallback);
        _mainLayoutNavigator = mainLayoutNavigator;
    }

    #region Private Methods

    /// <summary>
    /// Order matters: the error is stored on the home page state first, then navigation runs, then
    /// the log write; being async void, the command's caller does not wait for any of these steps.
    /// </summary>
    private async void ExceptionCallback(Exception exception)
    {
        await _homePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, exception.Message);
        _mainLayoutNavigator.Navigate();
        await _logger.LogError($"Failed import connections, exception: '{exception.Message}'");
    }

    #endregion

    #region Public Methods

    public override void Dispose()
    {
        base.Dispose();
    }

    #endregion
}

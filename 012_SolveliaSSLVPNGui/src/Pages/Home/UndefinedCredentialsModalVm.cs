/*
 * View model for the home-page modal opened for a connection that has no credentials defined. It
 * keeps the ConnectionObject to show and two injected factories. These factories build the submit
 * and cancel commands from this view model and an error callback. Any exception from either
 * command is written to HomePageState as a failure with its message, and then the error modal is
 * opened.
 */
using System;
using System.Windows.Input;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using HomePageState = Solvelia.SSLVPN.Gui.States.HomePageState;

namespace Solvelia.SSLVPN.Gui.Pages.Home
{
    internal class UndefinedCredentialsModalVm : VmBase
    {
        private readonly HomePageState _homePageState;

        private readonly ConnectionObject _connectionObject;
        private readonly CreateCommand<UndefinedCredentialsModalVm> _submitCommand;
        private readonly CreateCommand<UndefinedCredentialsModalVm> _cancelCommand;
        private readonly INavigator _openErrorModalNavigator;

        public UndefinedCredentialsModalVm(
            HomePageModalStateContextWrapper homePageModalStateContextWrapper,
            ConnectionObject connectionObject,
            CreateCommand<UndefinedCredentialsModalVm> submitCommand,
            CreateCommand<UndefinedCredentialsModalVm> cancelCommand)
        {
            _homePageState = homePageModalStateContextWrapper.HomePageState;

            _connectionObject = connectionObject;
            _submitCommand = submitCommand;
            _cancelCommand = cancelCommand;
            _openErrorModalNavigator = homePageModalStateContextWrapper.OpenErrorModalNavigator;
        }

        public ConnectionObject ConnectionObject => _connectionObject;
        /// <summary>
        /// Each read calls the factory, so every binding gets a new command that receives this view
        /// model as its context.
        /// </summary>
        public ICommand SubmitCommand => _submitCommand.Invoke(this, ExceptionCallback);
        public ICommand CancelCommand => _cancelCommand.Invoke(this, ExceptionCallback);

        /// <summary>
        /// Unlike the guided pages, this callback does not special-case GuidedStepException: every
        /// failure shows its raw Message.
        /// </summary>
        private async void ExceptionCallback(Exception ex)
        {
            await _homePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
            _openErrorModalNavigator.Navigate();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}

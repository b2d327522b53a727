/*
 * Clears the saved user credentials of the connection held by the interactive modal and then
 * closes the modal. The credentials are deleted through the connection handler, and the connection
 * is then passed to the connection store's update. After that, the home page modal closes and
 * CanExecuteNext is set back to true.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommanContextWrappers;
using Solvelia.SSLVPN.Gui.Pages.Modals;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Commands.LoginData
{
    internal class ResetLoginDataCommand : BaseCommandAsync
    {
        private readonly IConnectionHandler _connectionHandler;
        private readonly IConnectionStore _connectionStore;
        private readonly HomePageState _homePageState;
        private readonly InteraktiveModalVm _interaktiveModalVm;

        /// <summary>
        /// Read on each access, so the command acts on whichever connection the modal view model
        /// holds at the moment it runs.
        /// </summary>
        private ConnectionObject Connection => _interaktiveModalVm.ConnectionObject;

        public ResetLoginDataCommand(HomePageCommandConnetionContextWrapper homePageConnetionContextWrapper, HomePageState homePageState, InteraktiveModalVm interaktiveModalVm, Action<Exception> exception) : base(exception)
        {
            _connectionHandler = homePageConnetionContextWrapper.ConnectionHandler;
            _connectionStore = homePageConnetionContextWrapper.ConnectionStore;
            _homePageState = homePageState;
            _interaktiveModalVm = interaktiveModalVm;
        }

        protected override async Task ExecuteAsync(object parameter)
        {
            // A missing connection throws before any deletion, so the modal stays open and
            // CanExecuteNext is unchanged.
            if (Connection is null)
            {
                throw new OperationException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY);
            }

            // If the deletion or the store update throws, the closing steps below do not run and
            // the modal stays open.
            await EmptyAndUpdateUserCredentials(Connection);
            _homePageState.CloseModal();
            _interaktiveModalVm.CanExecuteNext = true;
        }

        private async ValueTask EmptyAndUpdateUserCredentials(ConnectionObject connectionObject)
        {
            // The store update starts only after the deletion has completed, so it receives the
            // connection as the handler left it.
            await _connectionHandler.DeleteUserCredentialsAsync(connectionObject.Connection);
            await _connectionStore.UpdateConnectionAsync(connectionObject.Connection);
        }
    }
}

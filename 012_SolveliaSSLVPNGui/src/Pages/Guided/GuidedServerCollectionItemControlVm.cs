/*
 * View model for one row of a guided server list: a host, a port and, only in the remote servers
 * list, a protocol. The row keeps the RemoteServer it shows and the type of collection it belongs
 * to. Both are handed to the remove command factory once, at construction. Failures from that
 * command become an error in GuidedPageState and open the error modal.
 */
using System;
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Guided
{
    internal class GuidedServerCollectionItemControlVm : VmBase
    {
        private readonly GuidedPageState _guidedPageState;
        private readonly RemoteServer _remoteServer;

        private readonly INavigator _openModalNavigator;

        private readonly ServerCollectionTypes _collectionType;

        public ServerCollectionTypes CollectionType => _collectionType;
        public RemoteServer RemoteServer => _remoteServer;
        public string Host => _remoteServer.Name;
        public string Port => _remoteServer.Port;
        /// <summary>
        /// Blank for every collection type except RemoteServers, so other lists show no protocol.
        /// </summary>
        public string Protocol => _collectionType == ServerCollectionTypes.RemoteServers ? _remoteServer.Protocol : string.Empty;
        public ICommand RemoveCommand { get; }

        public GuidedServerCollectionItemControlVm(GuidedPageState guidedPageState, RemoteServer remoteServer,
            CreateCommand<RemoteServer, ServerCollectionTypes> createRemoveItemSeverCommand, INavigator openModalNavigator, ServerCollectionTypes serverCollectionTypes)
        {
            _guidedPageState = guidedPageState;
            _remoteServer = remoteServer;
            _openModalNavigator = openModalNavigator;
            _collectionType = serverCollectionTypes;

            // Built once, so the command always targets this exact server object in this
            // collection type.
            RemoveCommand = createRemoveItemSeverCommand.Invoke(_remoteServer, _collectionType, ExceptionCallback);
        }

        /// <summary>
        /// GuidedStepException maps its error code to text; other exceptions use Message. Both
        /// paths then open the error modal.
        /// </summary>
        private async void ExceptionCallback(Exception ex)
        {
            if (ex is GuidedStepException gs)
            {
                await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, gs.Error.GetErrorString());
                _openModalNavigator.Navigate();
                return;
            }

            await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
            _openModalNavigator.Navigate();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}

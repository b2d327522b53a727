/*
 * Base view model for the guided connection steps that keeps a display list of server item view
 * models (ServerCollection) in step with a collection of RemoteServer objects. Derived steps seed
 * the list with AddToCollection and forward each collection change through
 * RemoteServerToChangeAsync, which adds or removes matching item view models. All steps share
 * GuidedStepsControlState, which holds the pending ServerToAdd and the ConnectionCreationObject
 * being built. Failures go through ExceptionCallback, which stores an error in GuidedPageState and
 * then opens the error modal.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Guided
{
    internal class GuidedStepsBaseVm : VmBase
    {
        protected readonly GuidedPageState _guidedPageState;
        protected readonly GuidedStepsControlState _guidedStepsControlState;
        protected readonly INavigator _openErrorModalnavigator;

        /// <summary>
        /// Factory that builds one item view model from a server and its collection type;
        /// AddCollectionItem drops the server if this returns null.
        /// </summary>
        protected readonly Func<RemoteServer, ServerCollectionTypes, GuidedServerCollectionItemControlVm>
            _createGuidedServerAddressItemControlVm;

        public ObservableCollection<GuidedServerCollectionItemControlVm> ServerCollection { get; set; } = new();

        public RemoteServer ServerToAdd => _guidedStepsControlState.ServerToAdd;

        public ConnectionCreationObject NewConnection => _guidedStepsControlState.ConnectionCreationObject;

        public GuidedStepsBaseVm(GuidedPageState guidedPageState, GuidedStepsControlState guidedStepsControlState,
            INavigator openErrorModalnavigator,
            Func<RemoteServer, ServerCollectionTypes, GuidedServerCollectionItemControlVm>
                createGuidedServerAddressItemControlVm)
        {
            _guidedPageState = guidedPageState;
            _guidedStepsControlState = guidedStepsControlState;
            _openErrorModalnavigator = openErrorModalnavigator;
            _createGuidedServerAddressItemControlVm = createGuidedServerAddressItemControlVm;
        }

        /// <summary>
        /// Stores the error before navigating, so the modal has it when it opens. A
        /// GuidedStepException with GUIDED_INVALID_PRIVATE_KEY becomes ERROR_INVALID_KEY, any other
        /// error code becomes ERROR_INVALID_CERT, and any other exception becomes ERROR_FAILURE
        /// with its message.
        /// </summary>
        protected async void ExceptionCallback(Exception ex)
        {
            if (ex is GuidedStepException guidedStepException)
            {
                var errorType = guidedStepException.Error == Solvelia.SSLVPN.Enumerations.ErrorCode.GUIDED_INVALID_PRIVATE_KEY
                    ? ErrorTypes.ERROR_INVALID_KEY
                    : ErrorTypes.ERROR_INVALID_CERT;

                await _guidedPageState.SetErrorAsync(errorType, guidedStepException.Error.GetErrorString());
                _openErrorModalnavigator.Navigate();
            }
            else
            {
                await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
                _openErrorModalnavigator.Navigate();
            }
        }

        /// <summary>
        /// Appends one item view model per server, in enumeration order, without clearing what
        /// ServerCollection already holds.
        /// </summary>
        protected void AddToCollection(ObservableCollection<RemoteServer> remoteServers,
            ServerCollectionTypes serverCollectionTypes)
        {
            foreach (var remoteServer in remoteServers)
            {
                ServerCollection.Add(
                    _createGuidedServerAddressItemControlVm.Invoke(remoteServer, serverCollectionTypes));
            }
        }

        /// <summary>
        /// Only Add and Remove actions are handled. Replace, Move and Reset events leave
        /// ServerCollection unchanged, so it can drift from the source collection.
        /// </summary>
        protected async Task RemoteServerToChangeAsync(
            System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs,
            ServerCollectionTypes serverCollectionTypes)
        {
            switch (eventArgs.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    await AddItemAsync(eventArgs.NewItems, serverCollectionTypes);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    await RemoveItemAsync(eventArgs.OldItems);
                    break;
            }
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. A null list, as on a Remove
        /// event, does nothing.
        /// </summary>
        protected Task AddItemAsync(IList? newItems, ServerCollectionTypes serverCollectionTypes)
        {
            if (newItems == null)
            {
                return Task.CompletedTask;
            }

            foreach (var item in newItems)
            {
                AddCollectionItem(item, serverCollectionTypes);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Receives the event's OldItems; each one is matched by name and removed.
        /// </summary>
        protected Task RemoveItemAsync(IList? newItems)
        {
            if (newItems == null)
            {
                return Task.CompletedTask;
            }

            foreach (var item in newItems)
            {
                RemoveCollectionItem(item);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Items that are not RemoteServer are ignored. After a successful add, ServerToAdd is
        /// replaced with a new empty RemoteServer, which resets the pending entry for the next
        /// server.
        /// </summary>
        protected void AddCollectionItem(object item, ServerCollectionTypes serverCollectionTypes)
        {
            if (item is RemoteServer remoteServer)
            {
                var guidedServerItemVm =
                    _createGuidedServerAddressItemControlVm.Invoke(remoteServer,
                        serverCollectionTypes);
                if (guidedServerItemVm != null)
                {
                    ServerCollection.Add(guidedServerItemVm);
                    _guidedStepsControlState.ServerToAdd = new RemoteServer();
                }
            }
        }

        /// <summary>
        /// Matches by the character sequence of Name. Only the first item with that name is
        /// removed, and First throws InvalidOperationException when none matches. ServerToAdd is
        /// reset as it is on add.
        /// </summary>
        protected void RemoveCollectionItem(object item)
        {
            if (item is RemoteServer remoteServerObject)
            {
                var serverToRemove =
                    ServerCollection.First(wgServerAddressItemControlVm =>
                        wgServerAddressItemControlVm.RemoteServer.Name.SequenceEqual(
                            remoteServerObject.Name));
                var index = ServerCollection.IndexOf(serverToRemove);
                ServerCollection.RemoveAt(index);
                _guidedStepsControlState.ServerToAdd = new RemoteServer();
            }
        }
    }
}

/*
 * Removes one server, fixed at construction, from the guided-steps collection type that was also
 * chosen at construction. The command parameter is ignored.
 */
using System;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands.Guided;

internal class GuidedStepsRemoveServerItemCommand : BaseCommandAsync
{
    private readonly RemoteServer _remoteServer;
    private readonly GuidedStepsControlState _guidedStepsControlState;
    private readonly ServerCollectionTypes _serverCollectionTypes;

    public GuidedStepsRemoveServerItemCommand(
        RemoteServer remoteServer,
        GuidedStepsControlState guidedStepsControlState,
        ServerCollectionTypes serverCollectionTypes,
        Action<Exception> exception)
        : base(exception)
    {
        _serverCollectionTypes = serverCollectionTypes;
        _guidedStepsControlState = guidedStepsControlState;
        _remoteServer = remoteServer;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        // The server and collection type are passed unchanged to the shared guided-steps state,
        // which performs the removal.
        await _guidedStepsControlState.RemoveServerAsync(_remoteServer, _serverCollectionTypes);
    }
}

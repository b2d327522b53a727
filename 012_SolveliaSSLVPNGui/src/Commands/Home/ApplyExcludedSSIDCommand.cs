/*
 * Copies the SSIDs listed in the exclusion modal onto the connection, saves the connection through
 * the handler, and then closes the modal. The modal closes only after the update has completed.
 */
using Solvelia.SSLVPN.Core;
using Aggregates = Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

internal class ApplyExcludedSSIDCommand : BaseCommandAsync
{
    private readonly IConnectionHandler _connectionHandler;
    private readonly ExcludeSSIDModalControlVm _excludeSSIDModalControlVm;
    private readonly Aggregates.ConnectionObject _connectionObject;
    private readonly INavigator _closeModalNavigator;

    public ApplyExcludedSSIDCommand(
            IConnectionHandler connectionHandler,
            ExcludeSSIDModalControlVm excludeSSIDModalControlVm,
            Aggregates.ConnectionObject connectionObject,
            INavigator closeModalNavigator,
            Action<Exception> executingException)
        : base(executingException)
    {
        _connectionHandler = connectionHandler;
        _excludeSSIDModalControlVm = excludeSSIDModalControlVm;
        _connectionObject = connectionObject;
        _closeModalNavigator = closeModalNavigator;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        // This replaces the whole exclusion list rather than merging into it, so an empty
        // collection clears every excluded SSID. The list is rebuilt from each item's ExcludedSSID
        // value.
        _connectionObject.Connection.ExcludedSSIDs = [.. _excludeSSIDModalControlVm.SSIDCollection.Select(excludeSSID => excludeSSID.ExcludedSSID)];

        await _connectionHandler.UpdateConnectionAsync(_connectionObject.Connection);

        // If the update throws, the modal stays open while the in-memory list already holds the
        // new values.
        _closeModalNavigator.Navigate();
    }
}

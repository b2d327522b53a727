using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Exports the connections selected in the multi export modal, each to its own file, and reports
/// the result in the error modal.
/// </summary>
internal class ExportAllCommand : BaseCommandAsync
{
    private readonly HomePageState _homePageState;
    private readonly MultiExportModalVm _multiExportModalVm;
    private readonly IConnectionHandler _connectionHandler;
    private readonly INavigator _openErrorModalNavigator;

    public ExportAllCommand(HomePageState homePageState,
                            MultiExportModalVm multiExportModalVm,
                            IConnectionHandler connectionHandler,
                            INavigator openErrorModalNavigator,
                            Action<Exception> executingException)
        : base(executingException)
    {
        _homePageState = homePageState;
        _multiExportModalVm = multiExportModalVm;
        _connectionHandler = connectionHandler;
        _openErrorModalNavigator = openErrorModalNavigator;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        var connections = _multiExportModalVm.SelectedConnections
            .Where(connectionObject => connectionObject.Connection != null)
            .Select(connectionObject => connectionObject.Connection!)
            .ToList();

        if (connections.Count == 0)
        {
            return;
        }

        var exported = await _connectionHandler.MultiExportConnectionAsync(connections);

        // Closing first: the result replaces the export modal on the same state.
        _homePageState.CloseModal();
        if (exported)
        {
            await _homePageState.SetErrorAsync(ErrorTypes.ERROR_SUCCESS, ErrorCode.CONNHANDLER_EXPORT_SUCCESS.GetErrorString());
        }
        else
        {
            await _homePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ErrorCode.CONNHANDLER_EXPORT.GetErrorString());
        }

        _openErrorModalNavigator.Navigate();
    }
}

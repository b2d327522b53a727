using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

/// <summary>
/// Filters the home page's connection list by the search text; a text given as parameter
/// replaces it first.
/// </summary>
internal class SearchConnectionsCommand : BaseCommandAsync
{
    private readonly ConnectionsScrollViewerControlVm _connectionsScrollViewerControlVm;

    public SearchConnectionsCommand(ConnectionsScrollViewerControlVm connectionsScrollViewerControlVm, Action<Exception> exception) : base(exception)
    {
        _connectionsScrollViewerControlVm = connectionsScrollViewerControlVm;
    }

    protected override Task ExecuteAsync(object? parameter)
    {
        if (parameter is string searchText)
        {
            _connectionsScrollViewerControlVm.SearchText = searchText;
        }

        _connectionsScrollViewerControlVm.SearchConnections();
        return Task.CompletedTask;
    }
}

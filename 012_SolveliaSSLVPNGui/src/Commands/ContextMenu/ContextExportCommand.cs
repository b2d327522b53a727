using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.EditorCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Command to export a <see cref="Models.Connection"/>.
/// </summary>
internal class ContextExportCommand : BaseCommandAsync
{
    private readonly IConnectionHandler _connectionHandler;
    private readonly VmBase _vmBase;
    private readonly ConnectionObject? _connectionObject;
    private readonly INavigator _mainLayoutNavigator;
    private readonly IParameterNavigator<ConnectionObject?> _openPinModalNavigator;

    /// <summary>
    /// Command to export a <see cref="Models.Connection"/>.
    /// </summary>
    /// <param name="connectionHandler">A convienent connection handler.</param>
    /// <param name="editorCommandContextExportContextWrapper">A context wrapper for editor commands.</param>
    /// <param name="vmBase">The custom control view model.</param>
    /// <param name="connectionObject">A connection object, that represents a <see cref="Configuration"/> and <see cref="Connection"/> pair.</param>
    /// <param name="executingException">The exceptio that occured.</param>
    public ContextExportCommand(IConnectionHandler connectionHandler, EditorCommandContextExportContextWrapper editorCommandContextExportContextWrapper, VmBase vmBase, ConnectionObject? connectionObject, Action<Exception> executingException)
        : base(executingException)
    {
        _connectionHandler = connectionHandler;
        _mainLayoutNavigator = editorCommandContextExportContextWrapper.MainLayoutNavigator;
        _openPinModalNavigator = editorCommandContextExportContextWrapper.OpenPinModalNavigator;
        _vmBase = vmBase;
        _connectionObject = connectionObject;
    }

    /// <inheritdoc/>
    protected override async Task ExecuteAsync(object? parameter)
    {
        // The menu closes before anything else, in both the PIN branch and the direct export.
        _vmBase.ContextMenuIsOpen = false;

        // check if a pin is required.
        if (_connectionObject!.HasPin)
        {
            // The main layout is shown before the modal so that it opens over the home page.
            _mainLayoutNavigator.Navigate();
            _openPinModalNavigator.Navigate(_connectionObject);

            return;
        }

        // Without a PIN, the export runs at once with no further prompt.
        await _connectionHandler.ExportConnectionAsync(_connectionObject.Connection);
    }
}

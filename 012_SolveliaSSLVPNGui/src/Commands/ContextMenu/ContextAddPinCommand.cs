/*
 * Handles the context-menu action that opens the PIN modal for one connection. It closes the menu,
 * requires the connection captured at construction to be present, then navigates to the main
 * layout and shows the PIN modal for that connection.
 */
using System;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

internal class ContextAddPinCommand : BaseCommandAsync
{
    private readonly ConnectionObject? _connectionObject;
    private readonly INavigator _mainLayoutNavigator;
    private readonly IParameterNavigator<ConnectionObject> _pinModalNavigator;
    private readonly VmBase _vmbase;

    public ContextAddPinCommand(
     HomePageCommandContexMenuContextWrapper homePageCommandContexMenuContextWrapper,
     INavigator mainLayoutNavigator,
     IParameterNavigator<ConnectionObject> pinModalNavigator,
     Action<Exception>? executingException
         )
         : base(executingException)
    {
        // The connection and view model are read once from the wrapper here. The connection may be
        // null, and that is only checked when the command runs.
        _connectionObject = homePageCommandContexMenuContextWrapper.ConnectionObject;
        _mainLayoutNavigator = mainLayoutNavigator;
        _pinModalNavigator = pinModalNavigator;
        _vmbase = homePageCommandContexMenuContextWrapper.VmBase;
    }

    protected override Task ExecuteAsync(object parameter)
    {
        // The menu is closed before the null check, so it still closes when the command then
        // throws.
        _vmbase.ContextMenuIsOpen = false;

        if (_connectionObject is null)
        {
            throw new OperationException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY);
        }

        // The main layout is shown first and the modal second. Nothing is awaited, so an already
        // completed task is returned.
        _mainLayoutNavigator.Navigate();
        _pinModalNavigator.Navigate(_connectionObject);

        return Task.CompletedTask;
    }
}

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Logging.Loggers;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Command to delete a <see cref="Core.Pin.ConnectionPin"/>.
/// </summary>
internal class ContextDeletePinCommand : BaseCommandAsync
{
    private readonly VmBase _vmbase;
    private readonly ConnectionObject? _connectionObject;
    private readonly INavigator _mainLayoutNavigator;
    private readonly IParameterNavigator<ConnectionObject?> _openPinModalNavigator;

    /// <summary>
    /// Command to delete a <see cref="Core.Pin.ConnectionPin"/>.
    /// </summary>
    /// <param name="mainLayoutNavigator">A navigtor that points the user to the main layout page.</param>
    /// <param name="openPinModalNavigator">A navigator that points to a modal to delete a <see cref="Core.Pin.ConnectionPin"/>.</param>
    /// <param name="homePageCommandContexMenuContextWrapper">A wrapper that holds context menu information about a <see cref="Models.Connection"/>.</param>
    /// <param name="executingException">The exception that occured.</param>
    public ContextDeletePinCommand(INavigator mainLayoutNavigator, IParameterNavigator<ConnectionObject?> openPinModalNavigator, HomePageCommandContexMenuContextWrapper homePageCommandContexMenuContextWrapper, Action<Exception> executingException)
        : base(executingException)
    {
        _openPinModalNavigator = openPinModalNavigator;
        _mainLayoutNavigator = mainLayoutNavigator;
        _connectionObject = homePageCommandContexMenuContextWrapper.ConnectionObject;
        _vmbase = homePageCommandContexMenuContextWrapper.VmBase;
    }

    /// <inheritdoc/>
    protected override Task ExecuteAsync(object? parameter)
    {
        // The menu is closed before the null check, so it closes even when no connection is set.
        _vmbase.ContextMenuIsOpen = false;

        if (_connectionObject == null)
        {
            // A missing connection throws an OperationException with an error code, not an
            // ArgumentException as in the other context-menu commands.
            throw new OperationException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY);
        }

        // The main layout is shown first, because the PIN modal opens on top of it.
        _mainLayoutNavigator.Navigate();
        // The modal gets the connection object itself, so the PIN to delete is picked there.
        _openPinModalNavigator.Navigate(_connectionObject);
        return Task.CompletedTask;
    }
}

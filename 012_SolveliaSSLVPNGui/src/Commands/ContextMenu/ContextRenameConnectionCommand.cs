using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Command to change the name of a <see cref="Models.Connection"/>.
/// </summary>
internal class ContextRenameConnectionCommand : BaseCommandAsync
{
    private readonly ConnectionObject? _connectionObject;
    private readonly VmBase _vmbase;
    private readonly INavigator _minToMaxNavigator;
    private readonly IParameterNavigator<ConnectionObject?> _modalNavigator;

    /// <summary>
    /// Command to change the name of a <see cref="Core.OpenVPN.Connection"/>.<br/>
    /// </summary>
    /// <param name="homePageCommandContexMenuContextWrapper">A context wrapper for a context menu.</param>
    /// <param name="minToMaxNavigator">A navigator that points to the main window.</param>
    /// <param name="modalNavigator">A navigator that points to the rename modal.</param>
    /// <param name="executingException">The exception that occurred.</param>
    public ContextRenameConnectionCommand(HomePageCommandContexMenuContextWrapper homePageCommandContexMenuContextWrapper, INavigator minToMaxNavigator, IParameterNavigator<ConnectionObject?> modalNavigator, Action<Exception> executingException)
        : base(executingException)
    {
        _connectionObject = homePageCommandContexMenuContextWrapper.ConnectionObject;
        _vmbase = homePageCommandContexMenuContextWrapper.VmBase;
        _minToMaxNavigator = minToMaxNavigator;
        _modalNavigator = modalNavigator;
    }

    /// <inheritdoc/>
    protected override Task ExecuteAsync(object? parameter)
    {
        // The menu closes before the null check, so it closes even when the command throws.
        _vmbase.ContextMenuIsOpen = false;

        if (_connectionObject == null)
        {
            throw new ArgumentException("Failed edit credentials, connections was (null).");
        }

        // The main window is brought up first, because the rename modal opens on top of it.
        _minToMaxNavigator.Navigate();
        // The modal gets the whole connection object, so the new name is applied there.
        _modalNavigator.Navigate(_connectionObject);
        return Task.CompletedTask;
    }
}

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Command to display the exclude IP modal for a <see cref="Connection"/>.
/// </summary>
internal class ContextExcludeIPsCommand : BaseCommandAsync
{
    private readonly ConnectionObject? _connectionObject;
    private readonly ApplicationStore _applicationStore;
    private readonly VmBase _vmbase;
    private readonly INavigator _homePageNavigator;
    private readonly IParameterNavigator<ConnectionObject?> _modalNavigator;

    /// <summary>
    /// Command to display the exclude IP modal for a <see cref="Connection"/>.
    /// </summary>
    /// <param name="applicationStore">A convienent state store.</param>
    /// <param name="homePageCommandContexMenuContextWrapper">The context wrapper for the context menu.</param>
    /// <param name="homePageCommandExcludeNavigationContextWrapper">The context wrapper for exclude IP navigation.</param>
    /// <param name="executingException">The action delegate that is called on exception.</param>
    public ContextExcludeIPsCommand(ApplicationStore applicationStore, HomePageCommandContexMenuContextWrapper homePageCommandContexMenuContextWrapper, HomePageCommandExcludeIPsNavigationContextWrapper homePageCommandExcludeNavigationContextWrapper, Action<Exception> executingException)
        : base(executingException)
    {
        _connectionObject = homePageCommandContexMenuContextWrapper.ConnectionObject;
        _applicationStore = applicationStore;
        _vmbase = homePageCommandContexMenuContextWrapper.VmBase;
        _homePageNavigator = homePageCommandExcludeNavigationContextWrapper.HomePageNavigator;
        _modalNavigator = homePageCommandExcludeNavigationContextWrapper.ModalNavigator;
    }

    /// <inheritdoc/>
    protected override async Task ExecuteAsync(object? parameter)
    {
        if (_connectionObject == null)
        {
            throw new ArgumentException("Failed to show exclude ips, connections was (null)");
        }

        // A collapsed window is expanded before navigating, so the modal is visible; the collapsed
        // state is set to false before the expand call.
        if (_applicationStore.IsCollapsed)
        {
            await _applicationStore.SetCollapsedStateAsync(false);
            await _applicationStore.ExpandApplicationAsync();
        }

        // The home page is shown before the modal opens on top of it.
        _homePageNavigator.Navigate();
        // Here the menu closes only after the null check and expand, so a null connection leaves
        // it open.
        _vmbase.ContextMenuIsOpen = false;
        _modalNavigator.Navigate(_connectionObject);
    }
}

/*
 * Handles skipping in the portable flow. It creates a portable database context, applies
 * migrations and opens its connection, then navigates either to the local connection import modal
 * or to the main layout, depending on the store's ShouldImportConfigs flag.
 */
using Solvelia.SSLVPN.Core.Portable.DbContexts;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Navigators;

namespace Solvelia.SSLVPN.Gui.Commands.Portable;

internal class PortableSkipCommand : BaseCommand
{
    private readonly IPortableStore _portableStore;
    private readonly IPortableDbContextFactory _portableDbContextFactory;
    private readonly INavigator _mainLayoutNavigator;
    private readonly INavigator _localConnectionImportModalNavigator;

    public PortableSkipCommand(IPortableStore portableStore,
        IPortableDbContextFactory portableDbContextFactory,
        INavigator mainLayoutNavigator,
        INavigator localConnectionImportModalNavigator)
    {
        _portableStore = portableStore;
        _portableDbContextFactory = portableDbContextFactory;
        _mainLayoutNavigator = mainLayoutNavigator;
        _localConnectionImportModalNavigator = localConnectionImportModalNavigator;
    }

    public override async void Execute(object parameter)
    {
        // The context is disposed when Execute finishes, after navigation.
        using var portableDbContext = _portableDbContextFactory.CreateDbContext();
        // Migration runs before the connection is opened, and navigation waits for both.
        await portableDbContext.MigrateAsync();
        await portableDbContext.OpenConnectionAsync();

        // A true flag sends the user to the import modal first; otherwise they go straight to the
        // main layout.
        if (_portableStore.ShouldImportConfigs)
            _localConnectionImportModalNavigator.Navigate();
        else
            _mainLayoutNavigator.Navigate();
    }
}

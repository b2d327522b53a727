using Solvelia.SSLVPN.Core.Portable.Handler;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainWindowContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;

namespace Solvelia.SSLVPN.Gui.Pages;

/// <summary>
/// View model of the portable edition's main window: the first start pages while no database
/// exists, the password prompt for an encrypted database, otherwise the collapsed or the main
/// layout.
/// </summary>
public class PortableMainWindowVm : BaseMainWindowVm
{
    private readonly IPortableStore _portableStore;
    private readonly IPortableAppFunctionsHandler _portableAppFunctionsHandler;
    private readonly INavigator _firstStartLayoutNavigator;
    private readonly INavigator _openPasswordModalNavigator;

    public override bool StartNotCentered => StartMinimalGui;

    public PortableMainWindowVm(IPortableStore portableStore,
                                IPortableAppFunctionsHandler portableAppFunctionsHandler,
                                INavigator firstStartLayoutNavigator,
                                INavigator openPasswordModalNavigator,
                                BaseMainWindowContextWrapper baseMainWindowContextWrapper)
        : base(baseMainWindowContextWrapper)
    {
        _portableStore = portableStore;
        _portableAppFunctionsHandler = portableAppFunctionsHandler;
        _firstStartLayoutNavigator = firstStartLayoutNavigator;
        _openPasswordModalNavigator = openPasswordModalNavigator;

        Initialize();
    }

    protected override void Initialize()
    {
        RegisterBaseEvents();

        if (!_portableStore.DbExists)
        {
            _firstStartLayoutNavigator.Navigate();
        }
        else if (_portableStore.IsEncrypted)
        {
            _openPasswordModalNavigator.Navigate();
        }
        else
        {
            Navigate(StartMinimalGui);
        }
    }

    public override void Dispose()
    {
        UnregisterBaseEvents();
        base.Dispose();
    }
}

using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainWindowContextWrappers;

namespace Solvelia.SSLVPN.Gui.Pages;

/// <summary>
/// View model of the installed client's main window: shows the migration pages while the old
/// client's connections are still to be migrated, otherwise the collapsed or the main layout, and
/// hands the cloud status of the service on to the application store.
/// </summary>
public class MainWindowVm : BaseMainWindowVm
{
    private readonly IAppFunctionsHandler _appFunctionsHandler;
    private readonly ILocalVersionChecker _localVersionChecker;
    private readonly IAsyncPipeHandler _asyncPipeHandler;

    /// <summary>
    /// The minimal window sits at the bottom right instead of the screen's centre.
    /// </summary>
    public override bool StartNotCentered => StartMinimalGui;

    public MainWindowVm(IAppFunctionsHandler appFunctionsHandler,
                        ILocalVersionChecker localVersionChecker,
                        IAsyncPipeHandler asyncPipeHandler,
                        BaseMainWindowContextWrapper baseMainWindowContextWrapper)
        : base(baseMainWindowContextWrapper)
    {
        _appFunctionsHandler = appFunctionsHandler;
        _localVersionChecker = localVersionChecker;
        _asyncPipeHandler = asyncPipeHandler;

        Initialize();
    }

    protected override void Initialize()
    {
        RegisterBaseEvents();
        _appFunctionsHandler.UpdateAvailable += OnUpdateAvailable;
        _appFunctionsHandler.CloudStatusChanged += OnCloudStatusChanged;

        if (Settings.Migration)
        {
            _migrantionlayoutNavigator.Navigate();
        }
        else
        {
            Navigate(StartMinimalGui);
        }
    }

    private async void OnUpdateAvailable(UpdaterStatusArgs updaterStatusArgs)
    {
        await _applicationStore.SetUpdateStatusAsync(updaterStatusArgs);
    }

    private async void OnCloudStatusChanged(CloudConnectionArgs cloudConnectionArgs)
    {
        await _applicationStore.SetCloudStatus(cloudConnectionArgs);
    }

    public override void Dispose()
    {
        _appFunctionsHandler.UpdateAvailable -= OnUpdateAvailable;
        _appFunctionsHandler.CloudStatusChanged -= OnCloudStatusChanged;
        UnregisterBaseEvents();
        base.Dispose();
    }
}

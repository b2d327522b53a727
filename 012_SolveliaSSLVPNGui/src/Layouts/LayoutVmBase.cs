using Solvelia.SSLVPN.Enumerations.Update;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Updates;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Layouts;

/// <summary>
/// Header, left menu, page and update banner shared by the main and the collapsed layout. The
/// banner is created only while an update is available, the user has not closed it and the
/// system settings' ShowUpdateDialog is on.
/// </summary>
internal abstract class LayoutVmBase : VmBase
{
    private readonly ApplicationStore _applicationStore;
    private readonly Func<UpdateAvaliableControlVm> _createUpdateAvaliableControlVm;
    private UpdateAvaliableControlVm? _updateAvaliableControlVm;

    public HeaderControlVm Header { get; }

    public LeftMenuControlVm LeftMenu { get; }

    public VmBase Content { get; }

    public UpdateAvaliableControlVm? UpdateAvaliableControl => _updateAvaliableControlVm;

    public bool IsUpdateAvaliable => _updateAvaliableControlVm != null;

    protected LayoutVmBase(ApplicationStore applicationStore, HeaderControlVm header, LeftMenuControlVm leftMenu, VmBase content, Func<UpdateAvaliableControlVm> createUpdateAvaliableControlVm)
    {
        _applicationStore = applicationStore;
        Header = header;
        LeftMenu = leftMenu;
        Content = content;
        _createUpdateAvaliableControlVm = createUpdateAvaliableControlVm;

        SetUpdateAvaliableControl();

        _applicationStore.UpdaterStatusChanged += SetUpdateAvaliableControl;
        _applicationStore.UpdateCanceled += SetUpdateAvaliableControl;
        _applicationStore.SystemSettingsChanged += SetUpdateAvaliableControl;
    }

    private void SetUpdateAvaliableControl()
    {
        var isAvaliable = _applicationStore.UpdateStatus?.Status == UpgradeStatus.Avaliable && !_applicationStore.IsUpdateCanceled && _applicationStore.SystemSettings.ShowUpdateDialog;

        if (isAvaliable == IsUpdateAvaliable)
        {
            return;
        }

        _updateAvaliableControlVm?.Dispose();
        _updateAvaliableControlVm = isAvaliable ? _createUpdateAvaliableControlVm.Invoke() : null;

        OnPropertyChanged(nameof(UpdateAvaliableControl));
        OnPropertyChanged(nameof(IsUpdateAvaliable));
    }

    /// <summary>
    /// The layout owns its parts and disposes them with itself.
    /// </summary>
    public override void Dispose()
    {
        _applicationStore.UpdaterStatusChanged -= SetUpdateAvaliableControl;
        _applicationStore.UpdateCanceled -= SetUpdateAvaliableControl;
        _applicationStore.SystemSettingsChanged -= SetUpdateAvaliableControl;

        _updateAvaliableControlVm?.Dispose();
        Header.Dispose();
        LeftMenu.Dispose();
        Content.Dispose();
        base.Dispose();
    }
}

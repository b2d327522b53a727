using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Layouts;

/// <summary>
/// Window header: the profile name, the menu toggle, the update button and hiding the window.
/// </summary>
internal class HeaderControlVm : VmBase
{
    private readonly ILogger<HeaderControlVm> _logger;
    private readonly ApplicationStore _applicationStore;

    public string ProfileName => _applicationStore.ProfileName;

    public bool LeftMenuIsOpen
    {
        get => _applicationStore.LeftMenuIsOpen;
        set => _applicationStore.LeftMenuIsOpen = value;
    }

    public ICommand UpdateCommand { get; }

    public ICommand HideCommand { get; }

    public HeaderControlVm(ILoggerFactory loggerFactory, ApplicationStore applicationStore, CreateCommand createUpdateCommand, CreateCommand createHideCommand)
    {
        _logger = loggerFactory.CreateLogger<HeaderControlVm>();
        _applicationStore = applicationStore;
        UpdateCommand = createUpdateCommand();
        HideCommand = createHideCommand();

        _applicationStore.LeftMenuIsOpenChanged += OnLeftMenuIsOpenChanged;
        _applicationStore.AppSettingsChanged += OnAppSettingsChanged;
    }

    private void OnLeftMenuIsOpenChanged()
    {
        OnPropertyChanged(nameof(LeftMenuIsOpen));
    }

    private void OnAppSettingsChanged()
    {
        _logger.LogDebug("Profile '{ProfileName}' applied to the header", ProfileName);
        OnPropertyChanged(nameof(ProfileName));
    }

    public override void Dispose()
    {
        _applicationStore.LeftMenuIsOpenChanged -= OnLeftMenuIsOpenChanged;
        _applicationStore.AppSettingsChanged -= OnAppSettingsChanged;
        base.Dispose();
    }
}

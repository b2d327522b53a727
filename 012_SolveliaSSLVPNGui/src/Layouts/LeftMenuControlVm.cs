using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Commands;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainLayoutContextWrappers;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Layouts;

/// <summary>
/// Left menu: one navigation per page, folded to a rail or open to its full width.
/// </summary>
internal class LeftMenuControlVm : VmBase
{
    private readonly ApplicationStore _applicationStore;

    public bool LeftMenuIsOpen
    {
        get => _applicationStore.LeftMenuIsOpen;
        set => _applicationStore.LeftMenuIsOpen = value;
    }

    public double MenuWidth => LeftMenuIsOpen ? _applicationStore.MaxMenuWidth : _applicationStore.MinMenuWidth;

    public bool IsPortable => _applicationStore.IsPortable;

    public ICommand HomeCommand { get; }
    public ICommand ImportCommand { get; }
    public ICommand LogCommand { get; }
    public ICommand GuidedCommand { get; }
    public ICommand SettingsCommand { get; }
    public ICommand AboutCommand { get; }
    public ICommand CloudCommand { get; }

    public LeftMenuControlVm(ApplicationStore applicationStore, MainLayoutNavigationContextWrapper mainLayoutNavigationContextWrapper)
    {
        _applicationStore = applicationStore;

        HomeCommand = new NavigateCommand(mainLayoutNavigationContextWrapper.HomeNavigator);
        ImportCommand = new NavigateCommand(mainLayoutNavigationContextWrapper.ImportNavigator);
        LogCommand = new NavigateCommand(mainLayoutNavigationContextWrapper.LogNavigator);
        GuidedCommand = new NavigateCommand(mainLayoutNavigationContextWrapper.GuidedNavigator);
        SettingsCommand = new NavigateCommand(mainLayoutNavigationContextWrapper.SettingsNavigator);
        AboutCommand = new NavigateCommand(mainLayoutNavigationContextWrapper.AboutNavigator);
        CloudCommand = new NavigateCommand(mainLayoutNavigationContextWrapper.CloudNavigator);

        _applicationStore.LeftMenuIsOpenChanged += OnLeftMenuIsOpenChanged;
    }

    private void OnLeftMenuIsOpenChanged()
    {
        OnPropertyChanged(nameof(LeftMenuIsOpen));
        OnPropertyChanged(nameof(MenuWidth));
    }

    public override void Dispose()
    {
        _applicationStore.LeftMenuIsOpenChanged -= OnLeftMenuIsOpenChanged;
        base.Dispose();
    }
}

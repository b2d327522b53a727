using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Pages.Updates;

/// <summary>
/// Banner offering the available update: install it or close the banner.
/// </summary>
internal class UpdateAvaliableControlVm : VmBase
{
    private readonly ApplicationStore _applicationStore;

    public string VersionToUpdate => _applicationStore.UpdateStatus?.VersionToUpdate ?? string.Empty;

    public ICommand UpdateCommand { get; }

    public ICommand CloseCommand { get; }

    public UpdateAvaliableControlVm(ApplicationStore applicationStore, CreateCommand createUpdateCommand, CreateCommand createCloseCommand)
    {
        _applicationStore = applicationStore;
        UpdateCommand = createUpdateCommand();
        CloseCommand = createCloseCommand();
    }
}

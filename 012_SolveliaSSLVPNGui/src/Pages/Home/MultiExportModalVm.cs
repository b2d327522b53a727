using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

/// <summary>
/// Modal listing every connection with a check box; the selected ones are exported together.
/// </summary>
internal class MultiExportModalVm : VmBase
{
    private readonly StateBase _stateBase;
    private readonly INavigator _openErrorModalNavigator;

    public ObservableCollection<ExportItemControlVm> Items { get; }

    public IEnumerable<ConnectionObject> SelectedConnections => Items.Where(item => item.Selected).Select(item => item.ConnectionObject);

    public bool AnySelected => Items.Any(item => item.Selected);

    public ICommand SubmitCommand { get; }
    public ICommand CloseCommand { get; }

    public MultiExportModalVm(MultiModalContextWrapper multiModalContextWrapper,
                              Func<ConnectionObject, MultiExportModalVm, ExportItemControlVm> createExportItemControlVm,
                              CreateCommand<MultiExportModalVm> createExportAllCommand)
    {
        _stateBase = multiModalContextWrapper.StateBase;
        _openErrorModalNavigator = multiModalContextWrapper.OpenErrorModalNavigator;

        Items = new ObservableCollection<ExportItemControlVm>(
            multiModalContextWrapper.ConnectionStore.Connections.Select(connectionObject => createExportItemControlVm(connectionObject, this)));

        SubmitCommand = createExportAllCommand.Invoke(this, ExceptionCallback);
        CloseCommand = multiModalContextWrapper.CancelCommand.Invoke();
    }

    /// <summary>
    /// Called by an item whenever its check box changes.
    /// </summary>
    public void SelectionChanged()
    {
        OnPropertyChanged(nameof(AnySelected));
    }

    private async void ExceptionCallback(Exception ex)
    {
        await _stateBase.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
        _openErrorModalNavigator.Navigate();
    }
}

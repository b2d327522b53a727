/*
 * View model for the portable first-start page: it mirrors the current step and modal held in a
 * shared PortableFirstStartPageState, and exposes flags for which step tab is active and whether a
 * modal is open. On construction it runs the supplied navigator once, then subscribes to the
 * state's change events and re-raises property changes so bindings refresh. Dispose removes those
 * subscriptions.
 */
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Portable.Steps;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Portable;

internal class FirstStartPageVm : VmBase
{
    private readonly PortableFirstStartPageState _portableFirstStartPageState;

    public VmBase CurrentStepControlVm => _portableFirstStartPageState.CurrentTabContentVm;

    public bool CreateImportStepIsChecked => CurrentStepControlVm is FirstStartControlVm;

    public bool CreatePassworStepIsChecked => CurrentStepControlVm is CreatePasswordControlVm;

    public VmBase? CurrentModalVm => _portableFirstStartPageState.CurrentModal;

    public bool IsModalOpen => _portableFirstStartPageState.CurrentModal is not null;

    public FirstStartPageVm(
        PortableFirstStartPageState portableFirstStartPageState,
        INavigator createImportDatabaseControlNavigator)
    {
        _portableFirstStartPageState = portableFirstStartPageState;

        // Navigate runs before the handlers are attached, so a state change it makes raises no
        // notification here; bindings read the state when they first query the getters.
        createImportDatabaseControlNavigator.Navigate();

        RegisterEvents();
    }

    #region Private Methods

    private void RegisterEvents()
    {
        _portableFirstStartPageState.CurrentTabContentChanged += OnCurrentVmChanged;
        _portableFirstStartPageState.CurrentModalChanged += OnCurrentModalChanged;
    }

    private void UnregisterEvents()
    {
        _portableFirstStartPageState.CurrentTabContentChanged -= OnCurrentVmChanged;
        _portableFirstStartPageState.CurrentModalChanged -= OnCurrentModalChanged;
    }

    private void OnCurrentVmChanged()
    {
        OnPropertyChanged(nameof(CurrentStepControlVm));
        OnPropertyChanged(nameof(CreateImportStepIsChecked));
        OnPropertyChanged(nameof(CreatePassworStepIsChecked));
    }

    private void OnCurrentModalChanged()
    {
        OnPropertyChanged(nameof(IsModalOpen));
        OnPropertyChanged(nameof(CurrentModalVm));
    }

    #endregion

    #region Public Methods

    public override void Dispose()
    {
        UnregisterEvents();

        base.Dispose();
    }

    #endregion
}

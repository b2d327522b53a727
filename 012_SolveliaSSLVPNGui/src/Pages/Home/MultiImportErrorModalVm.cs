using System.Windows.Input;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages.Modals;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

/// <summary>
/// Result of importing a folder of configurations when some files failed: the imported and the
/// failed names.
/// </summary>
internal class MultiImportErrorModalVm : VmModalBase
{
    public ImportObject ImportObject { get; }

    public int SuccessCount => ImportObject.SuccessCount;

    public int FailedCount => ImportObject.FailedCount;

    public IEnumerable<string> SuccessNames => ImportObject.SuccessNames;

    public IEnumerable<string> FailedNames => ImportObject.FailedNames;

    public ICommand CloseCommand { get; }

    public MultiImportErrorModalVm(StateBase stateBase, ImportObject importObject, CreateCommand createCloseCommand)
        : base(stateBase)
    {
        ImportObject = importObject;
        CloseCommand = createCloseCommand.Invoke();
    }
}

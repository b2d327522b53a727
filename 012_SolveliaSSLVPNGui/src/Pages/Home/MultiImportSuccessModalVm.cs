using System.Windows.Input;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages.Modals;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

/// <summary>
/// Result of importing a folder of configurations when every file was imported.
/// </summary>
internal class MultiImportSuccessModalVm : VmModalBase
{
    public ImportObject ImportObject { get; }

    public int SuccessCount => ImportObject.SuccessCount;

    public IEnumerable<string> SuccessNames => ImportObject.SuccessNames;

    public ICommand CloseCommand { get; }

    public MultiImportSuccessModalVm(StateBase stateBase, ImportObject importObject, CreateCommand createCloseCommand)
        : base(stateBase)
    {
        ImportObject = importObject;
        CloseCommand = createCloseCommand.Invoke();
    }
}

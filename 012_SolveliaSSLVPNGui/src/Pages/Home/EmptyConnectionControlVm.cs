/*
 * Exposes one command for navigating to the import page, built once in the constructor from the
 * given factory. Dispose adds nothing beyond the base disposal.
 */
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

internal class EmptyConnectionControlVm : VmBase
{
    #region Properties

    public ICommand ImportPageNavigateCommand { get; }
    #endregion Properties

    #region Constructor

    public EmptyConnectionControlVm(CreateCommand importPageNavigateCommand)
    {
        ImportPageNavigateCommand = importPageNavigateCommand.Invoke();
    }
    #endregion

    #region Public methods

    public override void Dispose()
    {
        base.Dispose();
    }
    #endregion
}

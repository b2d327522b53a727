/*
 * View model for the first-start step, exposing skip and next commands, each built once by its own
 * parameterless factory delegate.
 */
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;

namespace Solvelia.SSLVPN.Gui.Pages.Portable.Steps;

internal class FirstStartControlVm : VmBase
{
    public FirstStartControlVm(
        CreateCommand createSkipCommand,
        CreateCommand createNextCommand)
    {
        SkipCommand = createSkipCommand.Invoke();
        NextCommand = createNextCommand.Invoke();
    }

    public ICommand SkipCommand { get; }
    public ICommand NextCommand { get; }
}

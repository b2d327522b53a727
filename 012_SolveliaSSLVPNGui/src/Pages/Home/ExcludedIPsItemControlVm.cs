/*
 * Immutable row data: the excluded IP text and a remove command. Both are supplied by the creator
 * and fixed at construction, and the command is not built here.
 */
using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

/// <summary>
/// ViewModel to handle ExcludedIPs in ListBox
/// </summary>
internal class ExcludedIPsItemControlVm : VmBase
{
    #region Constructors

    public ExcludedIPsItemControlVm(string excludedIP, ICommand removeCommand)
    {
        ExcludedIP = excludedIP;
        RemoveCommand = removeCommand;
    }

    #endregion Constructors

    #region Public properties

    public string ExcludedIP { get; }
    public ICommand RemoveCommand { get; }

    #endregion Public properties
}

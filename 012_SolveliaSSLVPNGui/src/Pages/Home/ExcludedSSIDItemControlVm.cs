/*
 * Immutable row data: the excluded SSID text and a remove command. Both are set once in the
 * constructor, and whoever creates each row supplies the command.
 */
using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

/// <summary>
/// ViewModel to handle ExcludedSSIDs in ListBox
/// </summary>
internal class ExcludedSSIDItemControlVm : VmBase
{
    #region Constructors

    public ExcludedSSIDItemControlVm(string excludedSSID, ICommand removeCommand)
    {
        ExcludedSSID = excludedSSID;
        RemoveCommand = removeCommand;
    }

    #endregion Constructors

    #region Public properties

    public string ExcludedSSID { get; }
    public ICommand RemoveCommand { get; }

    #endregion Public properties
}

using System.Windows.Controls;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Migration;

/// <summary>
/// Code behind for <see cref="MigrationPage" />.
/// </summary>
public partial class MigrationPage : UserControl
{
    #region constructor

    /// <summary>
    /// Default constuctor.
    /// </summary>
    public MigrationPage()
    {
        // Loads the markup only. The page has no code-behind behaviour.
        InitializeComponent();
    }

    #endregion constructor
}

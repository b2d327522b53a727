/*
 * Code behind that loads the timed error modal's markup and, once the control is loaded, gives
 * keyboard focus to its root element.
 */
using System.Windows;
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Modals;

/// <summary>
/// Code behind for <see cref="TimedErrorMessageModal" />.
/// </summary>
public partial class TimedErrorMessageModal : UserControl
{
    #region constructor

    /// <summary>
    /// Default constructor.
    /// </summary>
    public TimedErrorMessageModal()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    #endregion constructor

    #region event handler

    private void OnLoaded(object sender,
                          RoutedEventArgs e)
    {
        // Unsubscribing first makes the focus step run on the first load only.
        Loaded -= OnLoaded;
        Root.Focus();
    }

    #endregion event handler
}

using System.Windows;
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Modals;

/// <summary>
/// Code behind for <see cref="ErrorMessageModal" />.
/// </summary>
public partial class ErrorMessageModal : UserControl
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    public ErrorMessageModal()
    {
        InitializeComponent();
        // Removes itself on first load, so focus is taken once per instance. Root.Focus gives the
        // modal keyboard focus.
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender,
                          RoutedEventArgs e)
    {
        Loaded -= OnLoaded;
        Root.Focus();
    }
}

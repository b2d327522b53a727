/*
 * Code-behind for the exclude-IPs modal that moves keyboard focus to SSIDInputTextBox once, the
 * first time the control loads.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class ExcludeIPsModalControl : UserControl
{
    public ExcludeIPsModalControl()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender,
                          System.Windows.RoutedEventArgs e)
    {
        Loaded -= OnLoaded;
        SSIDInputTextBox.Focus();
    }
}

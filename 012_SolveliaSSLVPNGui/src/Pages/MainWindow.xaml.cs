/*
 * Code-behind for the main window; it hooks the Loaded event after InitializeComponent, and the
 * Loaded handler currently does nothing.
 */
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Layouts;
using Solvelia.SSLVPN.Gui.Pages.Home;
using System.Windows;

namespace Solvelia.SSLVPN.Gui.Pages
{
  public partial class MainWindow : Window
  {
    public MainWindow()
    {
      InitializeComponent();
      Loaded += OnMainWindowLoaded;
    }

    private async void OnMainWindowLoaded(object sender, RoutedEventArgs e)
    {
    }
  }
}

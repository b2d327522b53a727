/*
 * Main window code-behind: it implements IMainWindow by forwarding to the Window methods and stops
 * the dispatcher when the window closes.
 */
using System.Windows;

namespace Solvelia.AutoUpdater.GUI.Pages
{
  public partial class MainWindow : Window, IMainWindow
  {
    public MainWindow()
    {
      InitializeComponent();

      Closing += (s, e) =>
      {
        // Stops the dispatcher's message loop as soon as the window begins closing.
        Application.Current.Dispatcher.InvokeShutdown();
      };
    }

    void IMainWindow.Show()
    {
      base.Show();
    }

    void IMainWindow.Close()
    {
      base.Close();
    }

    void IMainWindow.Hide()
    {
      base.Hide();
    }
  }
}

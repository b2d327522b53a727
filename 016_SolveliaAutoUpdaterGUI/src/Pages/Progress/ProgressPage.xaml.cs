/*
 * Code-behind for the progress page view; it only loads its XAML components.
 */
using System.Windows;
using System.Windows.Controls;
using Solvelia.AutoUpdater.GUI.Controls;

namespace Solvelia.AutoUpdater.GUI.Pages.Progress
{
  public partial class ProgressPage
  {
    public ProgressPage()
    {
      InitializeComponent();
    }
  }
}

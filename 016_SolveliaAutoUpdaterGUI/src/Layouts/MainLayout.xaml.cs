/*
 * Code-behind for the layout view; it only loads its XAML components.
 */
using System.Windows.Controls;
using Solvelia.AutoUpdater.GUI.Layouts;

namespace Solvelia.AutoUpdater.GUI.Layouts
{
  public partial class MainLayout : UserControl
  {
    public MainLayout()
    {
      InitializeComponent();
    }
  }
}

/*
 * Code-behind for the update offer page view; it only loads its XAML components.
 */
using System.Windows;
using System.Windows.Controls;
using Solvelia.AutoUpdater.GUI.Controls;

namespace Solvelia.AutoUpdater.GUI.Pages.Start
{
  public partial class UpdatePage
  {
    public UpdatePage()
    {
      InitializeComponent();
    }
  }
}

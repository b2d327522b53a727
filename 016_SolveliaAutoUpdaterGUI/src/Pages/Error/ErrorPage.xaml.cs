/*
 * Code-behind for the error page view; it only loads its XAML components.
 */
using System.Windows;
using System.Windows.Controls;
using Solvelia.AutoUpdater.GUI.Controls;

namespace Solvelia.AutoUpdater.GUI.Pages.Error
{
  public partial class ErrorPage
  {
    public ErrorPage()
    {
      InitializeComponent();
    }
  }
}

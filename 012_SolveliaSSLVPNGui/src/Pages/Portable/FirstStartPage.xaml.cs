/*
 * Code-behind for the first-start page view; only loads its XAML.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Portable;

public partial class FirstStartPage : UserControl
{
    public FirstStartPage()
    {
        InitializeComponent();
    }
}

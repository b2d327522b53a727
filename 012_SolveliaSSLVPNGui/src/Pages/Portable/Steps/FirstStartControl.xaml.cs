/*
 * Code-behind for the first-start step view; only loads its XAML.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Portable.Steps;

public partial class FirstStartControl : UserControl
{
    public FirstStartControl()
    {
        InitializeComponent();
    }
}

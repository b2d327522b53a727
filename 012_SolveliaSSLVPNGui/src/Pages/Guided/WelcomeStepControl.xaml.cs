/*
 * Code-behind for the welcome step view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Guided;

public partial class WelcomeStepControl : UserControl
{
    public WelcomeStepControl()
    {
        InitializeComponent();
    }
}

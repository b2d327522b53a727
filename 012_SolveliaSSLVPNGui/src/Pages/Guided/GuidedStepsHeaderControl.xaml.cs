/*
 * Code-behind for the guided steps header view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Guided;

public partial class GuidedStepsHeaderControl : UserControl
{
    public GuidedStepsHeaderControl()
    {
        InitializeComponent();
    }
}

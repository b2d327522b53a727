/*
 * Code-behind for the guided steps container view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Guided;

public partial class GuidedStepsControl : UserControl
{
    public GuidedStepsControl()
    {
        InitializeComponent();
    }
}

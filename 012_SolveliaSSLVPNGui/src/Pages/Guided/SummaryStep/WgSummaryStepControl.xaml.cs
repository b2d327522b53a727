/*
 * Code-behind for the Wg summary step view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.SummaryStep;

public partial class WgSummaryStepControl : UserControl
{
    public WgSummaryStepControl()
    {
        InitializeComponent();
    }
}

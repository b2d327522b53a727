/*
 * Code-behind for the SSL VPN summary step view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.SummaryStep;

public partial class SslVpnSummaryStepControl : UserControl
{
    public SslVpnSummaryStepControl()
    {
        InitializeComponent();
    }
}

using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Information.Tabs;

public partial class InformationTabControl : UserControl
{
    public InformationTabControl()
    {
        InitializeComponent();
    }
}

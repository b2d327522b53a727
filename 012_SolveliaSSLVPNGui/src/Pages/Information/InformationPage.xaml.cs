using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Information;

public partial class InformationPage : UserControl
{
    public InformationPage()
    {
        InitializeComponent();
    }
}

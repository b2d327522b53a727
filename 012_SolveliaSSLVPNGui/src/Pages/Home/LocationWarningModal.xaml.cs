using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class LocationWarningModal : UserControl
{
    public LocationWarningModal()
    {
        InitializeComponent();
    }
}

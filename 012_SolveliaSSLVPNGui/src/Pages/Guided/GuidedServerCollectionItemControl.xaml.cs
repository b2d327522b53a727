using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Guided;

public partial class GuidedServerCollectionItemControl : UserControl
{
    public GuidedServerCollectionItemControl()
    {
        InitializeComponent();
    }
}

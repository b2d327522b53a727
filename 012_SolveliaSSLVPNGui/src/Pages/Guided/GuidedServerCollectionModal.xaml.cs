using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Guided;

public partial class GuidedServerCollectionModal : UserControl
{
    public GuidedServerCollectionModal()
    {
        InitializeComponent();
    }
}

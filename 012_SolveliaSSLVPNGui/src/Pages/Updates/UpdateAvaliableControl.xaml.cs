using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Updates;

public partial class UpdateAvaliableControl : UserControl
{
    public UpdateAvaliableControl()
    {
        InitializeComponent();
    }
}

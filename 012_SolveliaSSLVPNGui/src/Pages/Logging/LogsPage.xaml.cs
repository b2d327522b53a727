using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Logging;

public partial class LogsPage : UserControl
{
    public LogsPage()
    {
        InitializeComponent();
    }
}

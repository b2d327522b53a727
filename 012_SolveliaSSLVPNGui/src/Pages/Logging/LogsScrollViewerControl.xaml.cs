using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Logging;

public partial class LogsScrollViewerControl : UserControl
{
    public LogsScrollViewerControl()
    {
        InitializeComponent();
    }
}

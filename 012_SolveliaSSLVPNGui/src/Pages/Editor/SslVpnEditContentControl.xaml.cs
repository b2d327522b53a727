/*
 * Code-behind for the SSL VPN edit content view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Editor;

public partial class SslVpnEditContentControl : UserControl
{
    public SslVpnEditContentControl()
    {
        InitializeComponent();
    }
}

/*
 * Code-behind for the connections settings tab, which only loads its XAML.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;

public partial class ConnectionsTabControl : UserControl
{
	public ConnectionsTabControl()
	{
		InitializeComponent();
	}
}

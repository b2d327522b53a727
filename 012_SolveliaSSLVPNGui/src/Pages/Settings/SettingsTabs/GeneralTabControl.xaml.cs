/*
 * Code-behind for the general settings tab, which only loads its XAML.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;

public partial class GeneralTabControl : UserControl
{
	public GeneralTabControl()
	{
		InitializeComponent();
	}
}

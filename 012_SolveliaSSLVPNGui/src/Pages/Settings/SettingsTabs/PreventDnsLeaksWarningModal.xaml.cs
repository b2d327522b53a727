/*
 * Code-behind for the DNS-leak warning modal, which only loads its XAML.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;

public partial class PreventDnsLeaksWarningModal : UserControl
{
	public PreventDnsLeaksWarningModal()
	{
		InitializeComponent();
	}
}

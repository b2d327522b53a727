/*
 * Code-behind for the diagnosis page: the constructor only builds the element tree defined in
 * markup through InitializeComponent.
 */
using System.Windows.Controls;

using Solvelia.SSLVPN.Logging;

namespace Solvelia.SSLVPN.Gui.Pages.Diagnosis
{
	// ------------------------------------------------------------------------
	// Diagnosis Page Content Control
	// ------------------------------------------------------------------------
	public partial class DiagnosisPage : UserControl
	{
		public DiagnosisPage()
		{
			InitializeComponent();
		}
	}
}

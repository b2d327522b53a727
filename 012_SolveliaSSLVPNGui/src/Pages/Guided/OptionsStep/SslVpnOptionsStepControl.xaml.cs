/*
 * Code-behind for a WPF user control that only loads its XAML layout and adds no behavior.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using System.Windows;
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.OptionsStep
{
    public partial class SslVpnOptionsStepControl : UserControl
    {
        public SslVpnOptionsStepControl()
        {
            InitializeComponent();
         }
    }
}

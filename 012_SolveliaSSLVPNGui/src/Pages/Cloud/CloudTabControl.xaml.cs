/*
 * Code-behind for the cloud tab strip user control: the constructor only builds the element tree
 * defined in markup through InitializeComponent and adds no behaviour beyond it.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Cloud
{
    // ------------------------------------------------------------------------
    // Cloud Tab Control
    // ------------------------------------------------------------------------
    public partial class CloudTabControl : UserControl
    {
        // ------------------------------------------------------------------------
        // Constructor
        // ------------------------------------------------------------------------
        public CloudTabControl()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the cloud page user control: the constructor only builds the element tree
 * defined in markup through InitializeComponent, and the class adds no logic of its own.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Cloud
{
    // ------------------------------------------------------------------------
    // Cloud Page Content Control
    // ------------------------------------------------------------------------
    public partial class CloudPage : UserControl
    {
        // ------------------------------------------------------------------------
        // Constructor
        // ------------------------------------------------------------------------
        public CloudPage()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Guided
{
    /// <summary>
    /// Interaction logic for GuidedPage.xaml
    /// </summary>
    public partial class GuidedPage : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; page state is held by GuidedPageVm.
        /// </summary>
        public GuidedPage()
        {
            InitializeComponent();
        }
    }
}

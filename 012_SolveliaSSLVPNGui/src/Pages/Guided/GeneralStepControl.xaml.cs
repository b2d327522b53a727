/*
 * Code-behind for a WPF control that marks an empty connection name. Once the control has loaded,
 * it watches the name text box losing focus and swaps the box's border between a red brush and a
 * normal brush. Both colors come from the two key constants through the GetHexColor and
 * ConvertToColor extensions. Unloading detaches every handler this class attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Solvelia.SSLVPN.Gui.Extensions;

namespace Solvelia.SSLVPN.Gui.Pages.Guided
{
    /// <summary>
    /// Interaction logic for GeneralStepControl.xaml
    /// </summary>
    public partial class GeneralStepControl : UserControl
    {
        private const string SP_RED = "SolveliaRedBrush";
        private const string COMMON_BORDER_COLOR = "MainLayoutContentBorderBrush";


        public GeneralStepControl()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ConnectionNameInputTextBox.LostFocus += OnConnectionNameInputTextBoxLostFocus;

            Unloaded += OnUnloaded;
        }

        private void OnConnectionNameInputTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // Null and empty text get the red border. Any other text, even whitespace, gets the
            // common border color. The check runs only when focus leaves the box, not on each
            // keystroke.
            if (string.IsNullOrEmpty(ConnectionNameInputTextBox.Text))
                ConnectionNameInputTextBox.BorderBrush = new SolidColorBrush(SP_RED.GetHexColor().ConvertToColor());
            else
                ConnectionNameInputTextBox.BorderBrush = new SolidColorBrush(COMMON_BORDER_COLOR.GetHexColor().ConvertToColor());
        }

        /// <summary>
        /// Detaches Loaded, LostFocus and itself, so a discarded control keeps no handlers that
        /// point back into it.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            ConnectionNameInputTextBox.LostFocus -= OnConnectionNameInputTextBoxLostFocus;

            Unloaded -= OnUnloaded;
        }
    }
}

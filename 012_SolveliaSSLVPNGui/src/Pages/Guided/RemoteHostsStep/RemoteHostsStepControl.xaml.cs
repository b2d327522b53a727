/*
 * Code-behind for a WPF user control that recolors the borders of a host input and a port input to
 * flag empty values. Handlers are attached in the Loaded handler and removed in the Unloaded
 * handler. Clicking the add button marks each empty input red. Leaving an input marks it red when
 * empty and restores the default border otherwise. Each color is looked up by resource key as a
 * hex string and wrapped in a new brush every time it is applied.
 */
using System.Windows;
using System.Windows.Controls;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Models;
using System;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.GuidedContextWrappers;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Extensions;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.RemoteHostsStep
{
    public partial class RemoteHostsStepControl : UserControl
    {
        /// <summary>
        /// Resource key passed to ApplicationResourceExtension.GetHexColor for the red border that
        /// marks an empty input.
        /// </summary>
        private const string SP_RED = "SolveliaRedBrush";
        /// <summary>
        /// Resource key for the normal border color, restored once an input holds text.
        /// </summary>
        private const string COMMON_BORDER_COLOR = "DefaultItemBorderBrush";

        public RemoteHostsStepControl()
        {
            InitializeComponent();
            // Only Loaded is hooked here; the click, focus and Unloaded handlers wait until
            // RegisterEvents runs on load.
            Loaded += OnLoaded;
        }

        private void RegisterEvents()
        {
            AddRemoteHostButton.Click += OnAddRemoteHostButtonClick;
            HostInputTextBox.LostFocus += OnHostInputTextBoxLostFocus;
            PortInputTextBox.LostFocus += OnPortInputTextBoxLostFocus;

            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Also detaches Loaded, so after the first Unloaded the control no longer calls
        /// RegisterEvents on a later Loaded event.
        /// </summary>
        private void UnregisterEvents()
        {
            Loaded -= OnLoaded;
            AddRemoteHostButton.Click -= OnAddRemoteHostButtonClick;
            HostInputTextBox.LostFocus -= OnHostInputTextBoxLostFocus;
            PortInputTextBox.LostFocus -= OnPortInputTextBoxLostFocus;

            Unloaded -= OnUnloaded;
        }

        /// <summary>
        /// The two checks are independent, so an empty host and an empty port are both marked in
        /// one click; a filled input keeps whatever border it already had.
        /// </summary>
        private void OnAddRemoteHostButtonClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(HostInputTextBox.Text))
            {
                HostInputTextBox.BorderBrush = new System.Windows.Media.SolidColorBrush(ApplicationResourceExtension.GetHexColor(SP_RED).ConvertToColor(true));
            }

            if (string.IsNullOrEmpty(PortInputTextBox.Text))
            {
                PortInputTextBox.BorderBrush = new System.Windows.Media.SolidColorBrush(ApplicationResourceExtension.GetHexColor(SP_RED).ConvertToColor(true));
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RegisterEvents();
        }

        private void OnAddRemoteHostCommandCanExecuteChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(HostInputTextBox.Text))
            {
                HostInputTextBox.BorderBrush = new System.Windows.Media.SolidColorBrush(ApplicationResourceExtension.GetHexColor(SP_RED).ConvertToColor(true));
            }
        }

        /// <summary>
        /// Switches between red and the default color, so filling an input and leaving it clears
        /// the red mark set by the add button.
        /// </summary>
        private void OnHostInputTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(HostInputTextBox.Text))
            {
                HostInputTextBox.BorderBrush = new System.Windows.Media.SolidColorBrush(ApplicationResourceExtension.GetHexColor(SP_RED).ConvertToColor(true));
            }
            else
            {
                HostInputTextBox.BorderBrush = new System.Windows.Media.SolidColorBrush(ApplicationResourceExtension.GetHexColor(COMMON_BORDER_COLOR).ConvertToColor(true));
            }
        }

        /// <summary>
        /// Same rule as for the host input: only emptiness is checked, not whether the text is a
        /// valid number.
        /// </summary>
        private void OnPortInputTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(PortInputTextBox.Text))
            {
                PortInputTextBox.BorderBrush = new System.Windows.Media.SolidColorBrush(ApplicationResourceExtension.GetHexColor(SP_RED).ConvertToColor(true));
            }
            else
            {
                PortInputTextBox.BorderBrush = new System.Windows.Media.SolidColorBrush(ApplicationResourceExtension.GetHexColor(COMMON_BORDER_COLOR).ConvertToColor(true));
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            UnregisterEvents();
        }
    }
}

/*
 * Code-behind for a WPF user control that flags an empty peer host or port input by turning its
 * border red. The click and focus handlers are attached when the control raises Loaded and removed
 * when it raises Unloaded. The add button marks every empty input. Leaving an input either marks
 * it or restores the default color. Colors are read by resource key as hex strings and turned into
 * a new brush on each use.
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
    public partial class WgRemoteHostsStepControl : UserControl
    {
        /// <summary>
        /// Resource key for the red border on an empty input.
        /// </summary>
        private const string SP_RED = "SolveliaRedBrush";
        /// <summary>
        /// Resource key for the default border color used once an input has text.
        /// </summary>
        private const string COMMON_BORDER_COLOR = "DefaultItemBorderBrush";

        public WgRemoteHostsStepControl()
        {
            InitializeComponent();
            // The remaining handlers are attached from OnLoaded through RegisterEvents.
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
        /// Removes Loaded as well, so a later Loaded after Unloaded does not re-attach the
        /// handlers.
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
        /// Host and port are checked separately; an input with text is left with its current
        /// border.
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
        /// Red when empty, default color otherwise, so leaving a corrected input clears the mark
        /// from the add button.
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
        /// Only emptiness is tested; any non-empty text, numeric or not, restores the default
        /// border.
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

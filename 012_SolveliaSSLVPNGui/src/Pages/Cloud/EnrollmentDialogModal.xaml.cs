/*
 * Code-behind for the enrollment dialog that keeps the apply button disabled while the token text
 * box is empty. The subscriptions follow the control's lifetime: the text handler is attached on
 * Loaded. On Unloaded, both the text handler and the Loaded and Unloaded handlers themselves are
 * removed, so a control that has been unloaded once does not run OnLoaded again if it is shown
 * later.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Cloud
{
    // ------------------------------------------------------------------------
    // Modal Dialog Content Control
    // ------------------------------------------------------------------------
    public partial class EnrollmentDialogModal : UserControl
    {
        // ------------------------------------------------------------------------
        // Constructor
        // ------------------------------------------------------------------------
        public EnrollmentDialogModal()
        {
            InitializeComponent();

            RegisterEvents();
        }

        // ------------------------------------------------------------------------
        // Event Registration Methods
        // ------------------------------------------------------------------------
        private void RegisterEvents()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        // ------------------------------------------------------------------------
        // Event handling
        // ------------------------------------------------------------------------
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;

            EnrollmentTextBox.TextChanged -= OnEnrollmentTextChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Attached on load rather than in the constructor so that the matching removal in
            // OnUnloaded balances it.
            EnrollmentTextBox.TextChanged += OnEnrollmentTextChanged;

            // Reset on every load so the dialog starts with apply disabled.
            ApplyButton.IsEnabled = false;

            EnrollmentTextBox.Focus();
        }

        private void OnEnrollmentTextChanged(object sender, TextChangedEventArgs e)
        {
            // Events from any sender that is not a TextBox are ignored.
            if (sender is not TextBox textBox)
            {
                return;
            }

            // Any non-empty text enables apply, including text made only of spaces. Clearing the
            // box back to an empty string disables it again.
            if (!String.IsNullOrEmpty(EnrollmentTextBox.Text))
            {
                ApplyButton.IsEnabled = true;
                return;
            }

            ApplyButton.IsEnabled = false;
        }
    }
}

/*
 * Code-behind for the token warning dialog that App shows. The window can be dragged by holding
 * the left mouse button anywhere on it, and its text-changed and got-focus handlers are relayed
 * through static events, so listeners need no reference to the dialog instance.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Runtime.Versioning;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;

namespace Solvelia.SSLVPN.EnrollmentBridge.Client.Views.DIalog
{
    [SupportedOSPlatform("windows")]
    public partial class EnrollmentInformationDialog : Window
    {
        /// <summary>
        /// These events are static, so subscribers receive raises from every instance of the
        /// dialog.
        /// </summary>
        public static event Action<object, TextChangedEventArgs>? OnTextChangedEvent;
        public static event Action<object, RoutedEventArgs>? OnTextGotFocusEvent;

        public EnrollmentInformationDialog()
        {
            InitializeComponent();
            MouseDown += DragWindow;
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs args)
        {
            OnTextChangedEvent?.Invoke(sender, args);
        }

        private void OnTextGotFocus(object sender, RoutedEventArgs e)
        {
            OnTextGotFocusEvent?.Invoke(sender, e);
        }
    }
}

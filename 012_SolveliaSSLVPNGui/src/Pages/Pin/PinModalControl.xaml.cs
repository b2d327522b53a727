/*
 * Drives a six-box PIN entry control in which each box holds one digit. It has a hidden row of
 * PasswordBoxes and a plain row of TextBoxes, and the ShowHideInput toggle swaps between them.
 * Handlers are attached on Loaded and detached on Unloaded, so they exist only while the control
 * is loaded. Typing a single digit moves focus to the next box, and Backspace in an empty box
 * moves focus back to the previous one with the caret at the end. The PasswordBoxes hold the
 * digits: edits in the plain boxes are mirrored into them as typed, and showing the plain row
 * copies them across once.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Solvelia.SSLVPN.Gui.Extensions;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;

namespace Solvelia.SSLVPN.Gui.Pages.Pin;

/// <summary>
/// Interaction logic for PinModalControl.xaml
/// </summary>
public partial class PinModalControl : UserControl
{
    public PinModalControl()
    {
        InitializeComponent();
        // The control starts with the hidden row shown; the plain row stays hidden until
        // ShowHideInput is unchecked.
        PlainPinStack.Visibility = Visibility.Hidden;
        // Events are wired on Loaded rather than here so that each load pairs with the Unloaded
        // handler that removes them again.
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        RegisterEvents();
        // Focus starts on the first hidden box, since the hidden row is the one visible after
        // construction.
        Pin0Input.Focus();
    }

    private void RegisterEvents()
    {
        // Unloaded is attached here and removed in UnregisterEvents, so a later Loaded attaches
        // everything once more without doubling any handler.
        Unloaded += OnUnloaded;

        // Ich zeige Dir die Passworteigabe
        ShowHideInput.Checked += OnShowHideInputChecked;
        // Checked shows the hidden row and Unchecked shows the plain row.
        ShowHideInput.Unchecked += OnShowHideInputUnchecked;

        RegisterSecurePinInputEvents();
        RegisterPlainPinInputEvents();
    }

    private void UnregisterEvents()
    {
        Unloaded -= OnUnloaded;

        // Ich zeige Dir die Passworteigabe
        ShowHideInput.Checked -= OnShowHideInputChecked;
        ShowHideInput.Unchecked -= OnShowHideInputUnchecked;

        UnregisterSecurePinInputEvents();
        UnregisterPlainPinInputEvents();
    }

    private void OnShowHideInputUnchecked(object sender, RoutedEventArgs e)
    {
        PlainPinStack.Visibility = Visibility.Visible;
        HiddenPinStack.Visibility = Visibility.Hidden;
        // The plain handlers are detached while copying, so the assignments neither write back
        // into the PasswordBoxes nor move focus before the focused box is looked up.
        UnregisterPlainPinInputEvents();
        ExposeInput();
        RegisterPlainPinInputEvents();
        // Focus moves to the plain box at the same index as whichever PasswordBox was focused.
        HandlePinInputPlainFocus();
    }

    private void OnShowHideInputChecked(object sender, RoutedEventArgs e)
    {
        HiddenPinStack.Visibility = Visibility.Visible;
        PlainPinStack.Visibility = Visibility.Hidden;
        // No copy back is needed here, because edits in the plain boxes already wrote each digit
        // into its PasswordBox; only focus moves to the matching hidden box.
        HandlePinInputFocus();
    }

    private void RegisterSecurePinInputEvents()
    {
        Pin0Input.PasswordChanged += OnPin0InputPasswordChanged;
        Pin1Input.PasswordChanged += OnPin1InputPasswordChanged;
        Pin2Input.PasswordChanged += OnPin2InputPasswordChanged;
        Pin3Input.PasswordChanged += OnPin3InputPasswordChanged;
        Pin4Input.PasswordChanged += OnPin4InputPasswordChanged;
        Pin5Input.PasswordChanged += OnPin5InputPasswordChanged;

        // Only boxes 1 to 5 get a Backspace handler because box 0 has no previous box. These
        // handlers run on PreviewKeyDown despite their names, so they see the box before Backspace
        // removes anything, and only a box that was already empty sends focus back.
        Pin1Input.PreviewKeyDown += OnPin1InputPreviewKeyUp;
        Pin2Input.PreviewKeyDown += OnPin2InputPreviewKeyUp;
        Pin3Input.PreviewKeyDown += OnPin3InputPreviewKeyUp;
        Pin4Input.PreviewKeyDown += OnPin4InputPreviewKeyUp;
        Pin5Input.PreviewKeyDown += OnPin5InputPreviewKeyUp;
    }

    private void UnregisterSecurePinInputEvents()
    {
        Pin0Input.PasswordChanged -= OnPin0InputPasswordChanged;
        Pin1Input.PasswordChanged -= OnPin1InputPasswordChanged;
        Pin2Input.PasswordChanged -= OnPin2InputPasswordChanged;
        Pin3Input.PasswordChanged -= OnPin3InputPasswordChanged;
        Pin4Input.PasswordChanged -= OnPin4InputPasswordChanged;
        Pin5Input.PasswordChanged -= OnPin5InputPasswordChanged;

        Pin1Input.PreviewKeyDown -= OnPin1InputPreviewKeyUp;
        Pin2Input.PreviewKeyDown -= OnPin2InputPreviewKeyUp;
        Pin3Input.PreviewKeyDown -= OnPin3InputPreviewKeyUp;
        Pin4Input.PreviewKeyDown -= OnPin4InputPreviewKeyUp;
        Pin5Input.PreviewKeyDown -= OnPin5InputPreviewKeyUp;
    }

    private void RegisterPlainPinInputEvents()
    {
        // Each plain box's TextChanged handler mirrors into the PasswordBox at the same index.
        Pin0InputPlain.TextChanged += OnPin0InputPlainChanged;
        Pin1InputPlain.TextChanged += OnPin1InputPlainChanged;
        Pin2InputPlain.TextChanged += OnPin2InputPlainChanged;
        Pin3InputPlain.TextChanged += OnPin3InputPlainChanged;
        Pin4InputPlain.TextChanged += OnPin4InputPlainChanged;
        Pin5InputPlain.TextChanged += OnPin5InputPlainChanged;

        Pin1InputPlain.PreviewKeyDown += OnPin1InputPlainPreviewKeyUp;
        Pin2InputPlain.PreviewKeyDown += OnPin2InputPlainPreviewKeyUp;
        Pin3InputPlain.PreviewKeyDown += OnPin3InputPlainPreviewKeyUp;
        Pin4InputPlain.PreviewKeyDown += OnPin4InputPlainPreviewKeyUp;
        Pin5InputPlain.PreviewKeyDown += OnPin5InputPlainPreviewKeyUp;
    }
    private void UnregisterPlainPinInputEvents()
    {
        Pin0InputPlain.TextChanged -= OnPin0InputPlainChanged;
        Pin1InputPlain.TextChanged -= OnPin1InputPlainChanged;
        Pin2InputPlain.TextChanged -= OnPin2InputPlainChanged;
        Pin3InputPlain.TextChanged -= OnPin3InputPlainChanged;
        Pin4InputPlain.TextChanged -= OnPin4InputPlainChanged;
        Pin5InputPlain.TextChanged -= OnPin5InputPlainChanged;

        Pin1InputPlain.PreviewKeyDown -= OnPin1InputPlainPreviewKeyUp;
        Pin2InputPlain.PreviewKeyDown -= OnPin2InputPlainPreviewKeyUp;
        Pin3InputPlain.PreviewKeyDown -= OnPin3InputPlainPreviewKeyUp;
        Pin4InputPlain.PreviewKeyDown -= OnPin4InputPlainPreviewKeyUp;
        Pin5InputPlain.PreviewKeyDown -= OnPin5InputPlainPreviewKeyUp;
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        UnregisterEvents();
    }

    /// <summary>
    /// Checks the PasswordBox after each change and advances focus when it holds exactly one
    /// character; nextElement is null for the last box, which then keeps focus.
    /// </summary>
    private static void InsertAndFocus(PasswordBox source, FrameworkElement nextElement)
    {
        // A failed extension check empties the box; assigning Password raises PasswordChanged
        // again, so this method runs a second time on the emptied box.
        if (!source.SecurePassword.IsValidNummericSecureString())
        {
            source.Password = string.Empty;
            source.SecurePassword.Clear();
            return;
        }

        // Only a length of exactly one advances focus; any other length leaves focus where it is.
        if (source.SecurePassword.Length == 1)
        {
            nextElement?.Focus();
        }
    }

    /// <summary>
    /// Mirrors one plain TextBox into its PasswordBox and advances focus; it runs on every
    /// TextChanged while the plain row's handlers are attached.
    /// </summary>
    private static void InsertAndFocus(PasswordBox destination,
        TextBox source, FrameworkElement nextElement)
    {
        // An emptied text box, for example after Backspace, clears the mirrored PasswordBox so
        // both rows stay equal.
        if (string.IsNullOrEmpty(source.Text))
        {
            destination.Password = string.Empty;
            return;
        }

        // Only the last character, the one just typed at the end, is tested. Clearing Text raises
        // TextChanged again, which reaches the empty-text branch above and also clears the
        // PasswordBox. Example: typing 'a' gives Text "a", which is cleared, and then Password is
        // set to empty.
        if (source.Text[^1] is not (>= '0' and <= '9'))
        {
            source.Text = string.Empty;
            return;
        }

        // Text longer than one character, such as "12", is neither mirrored nor advanced.
        // Assigning Password below also raises that PasswordBox's own PasswordChanged handler, so
        // the hidden-row checks run on the mirrored digit too.
        if (source.Text.Length != 1) return;
        destination.Password = source.Text;
        nextElement?.Focus();
    }


    /// <summary>
    /// The sender check only gates the call; the box acted on is the source argument, not the
    /// sender.
    /// </summary>
    private static void HandlePasswordBoxInput(object sender, PasswordBox source, FrameworkElement nextElement)
    {
        if (sender is not PasswordBox)
            return;
        InsertAndFocus(source, nextElement);
    }

    private static void HandleTextBoxInput(object sender, PasswordBox destination,
        TextBox source, FrameworkElement nextElement)
    {
        if (sender is not TextBox)
            return;
        InsertAndFocus(destination, source, nextElement);
    }

    /// <summary>
    /// Moves focus to the previous PasswordBox when Backspace is pressed in a box that is already
    /// empty.
    /// </summary>
    private static void HandlePasswordBoxBackFocus(object sender, KeyEventArgs e, PasswordBox lastElement)
    {
        if (sender is not PasswordBox p) return;
        if (e.Key != Key.Back) return;
        if (p.SecurePassword.Length != 0) return;
        // The caret is placed after the existing digit first, because PasswordBox exposes no
        // public caret property.
        SetPwCaretIndex(lastElement, lastElement.SecurePassword.Length, 0);
        lastElement.Focus();
    }

    private static void HandleTextBoxBackFocus(object sender, KeyEventArgs e, TextBox lastElement)
    {
        if (sender is not TextBox t) return;
        if (e.Key != Key.Back) return;
        if (t.Text.Length != 0) return;
        // Setting SelectionStart to the text length puts the caret after the existing digit before
        // focus arrives.
        lastElement.SelectionStart = lastElement.Text.Length;
        lastElement.Focus();
    }

    /// <summary>
    /// Each handler names its own box and the next one in the chain; box 5 passes null so the last
    /// digit keeps focus.
    /// </summary>
    private void OnPin0InputPasswordChanged(object sender, RoutedEventArgs e)
    {
        HandlePasswordBoxInput(sender, Pin0Input, Pin1Input);
    }

    private void OnPin1InputPasswordChanged(object sender, RoutedEventArgs e)
    {
        HandlePasswordBoxInput(sender, Pin1Input, Pin2Input);
    }

    private void OnPin2InputPasswordChanged(object sender, RoutedEventArgs e)
    {
        HandlePasswordBoxInput(sender, Pin2Input, Pin3Input);
    }

    private void OnPin3InputPasswordChanged(object sender, RoutedEventArgs e)
    {
        HandlePasswordBoxInput(sender, Pin3Input, Pin4Input);
    }

    private void OnPin4InputPasswordChanged(object sender, RoutedEventArgs e)
    {
        HandlePasswordBoxInput(sender, Pin4Input, Pin5Input);
    }
    private void OnPin5InputPasswordChanged(object sender, RoutedEventArgs e)
    {
        HandlePasswordBoxInput(sender, Pin5Input, null);
    }

    /// <summary>
    /// Each Backspace handler passes the box one index lower as the focus target.
    /// </summary>
    private void OnPin1InputPreviewKeyUp(object sender, KeyEventArgs e)
    {
        HandlePasswordBoxBackFocus(sender, e, Pin0Input);
    }

    private void OnPin2InputPreviewKeyUp(object sender, KeyEventArgs e)
    {
        HandlePasswordBoxBackFocus(sender, e, Pin1Input);
    }

    private void OnPin3InputPreviewKeyUp(object sender, KeyEventArgs e)
    {
        HandlePasswordBoxBackFocus(sender, e, Pin2Input);
    }

    private void OnPin4InputPreviewKeyUp(object sender, KeyEventArgs e)
    {
        HandlePasswordBoxBackFocus(sender, e, Pin3Input);
    }

    private void OnPin5InputPreviewKeyUp(object sender, KeyEventArgs e)
    {
        HandlePasswordBoxBackFocus(sender, e, Pin4Input);
    }

    /// <summary>
    /// Plain handlers pass the PasswordBox at the same index as the mirror target and the next
    /// plain box as the focus target.
    /// </summary>
    private void OnPin0InputPlainChanged(object sender, RoutedEventArgs e)
    {
        HandleTextBoxInput(sender, Pin0Input, Pin0InputPlain, Pin1InputPlain);
    }

    private void OnPin1InputPlainChanged(object sender, RoutedEventArgs e)
    {
        HandleTextBoxInput(sender, Pin1Input, Pin1InputPlain, Pin2InputPlain);
    }

    private void OnPin2InputPlainChanged(object sender, RoutedEventArgs e)
    {
        HandleTextBoxInput(sender, Pin2Input, Pin2InputPlain, Pin3InputPlain);
    }

    private void OnPin3InputPlainChanged(object sender, RoutedEventArgs e)
    {
        HandleTextBoxInput(sender, Pin3Input, Pin3InputPlain, Pin4InputPlain);
    }

    private void OnPin4InputPlainChanged(object sender, RoutedEventArgs e)
    {
        HandleTextBoxInput(sender, Pin4Input, Pin4InputPlain, Pin5InputPlain);
    }

    private void OnPin5InputPlainChanged(object sender, RoutedEventArgs e)
    {
        HandleTextBoxInput(sender, Pin5Input, Pin5InputPlain, null);
    }

    private void OnPin1InputPlainPreviewKeyUp(object sender, KeyEventArgs e)
    {
        HandleTextBoxBackFocus(sender, e, Pin0InputPlain);
    }

    private void OnPin2InputPlainPreviewKeyUp(object sender, KeyEventArgs e)
    {
        HandleTextBoxBackFocus(sender, e, Pin1InputPlain);
    }

    private void OnPin3InputPlainPreviewKeyUp(object sender, KeyEventArgs e)
    {
        HandleTextBoxBackFocus(sender, e, Pin2InputPlain);
    }

    private void OnPin4InputPlainPreviewKeyUp(object sender, KeyEventArgs e)
    {
        HandleTextBoxBackFocus(sender, e, Pin3InputPlain);
    }

    private void OnPin5InputPlainPreviewKeyUp(object sender, KeyEventArgs e)
    {
        HandleTextBoxBackFocus(sender, e, Pin4InputPlain);
    }

    /// <summary>
    /// Copies all six digits from the PasswordBoxes into the plain boxes in one pass, so the plain
    /// row shows the current PIN when it becomes visible.
    /// </summary>
    private void ExposeInput()
    {
        Pin0InputPlain.Text = Pin0Input.Password;
        Pin1InputPlain.Text = Pin1Input.Password;
        Pin2InputPlain.Text = Pin2Input.Password;
        Pin3InputPlain.Text = Pin3Input.Password;
        Pin4InputPlain.Text = Pin4Input.Password;
        Pin5InputPlain.Text = Pin5Input.Password;
    }

    /// <summary>
    /// Finds the focused plain box and moves focus, with the caret at the end, to the PasswordBox
    /// at the same index. If no plain box is focused, focus is left alone.
    /// </summary>
    private void HandlePinInputFocus()
    {
        // FOKUS VON PinInputPlain AUF PinInput SETZEN
        if (Pin0InputPlain.IsFocused)
        {
            SetPwCaretIndex(Pin0Input, Pin0Input.SecurePassword.Length, 0);
            Pin0Input.Focus();
            return;
        }

        if (Pin1InputPlain.IsFocused)
        {
            SetPwCaretIndex(Pin1Input, Pin1Input.SecurePassword.Length, 0);
            Pin1Input.Focus();
            return;
        }

        if (Pin2InputPlain.IsFocused)
        {
            SetPwCaretIndex(Pin2Input, Pin2Input.SecurePassword.Length, 0);
            Pin2Input.Focus();
            return;
        }

        if (Pin3InputPlain.IsFocused)
        {
            SetPwCaretIndex(Pin3Input, Pin3Input.SecurePassword.Length, 0);
            Pin3Input.Focus();
            return;
        }

        if (Pin4InputPlain.IsFocused)
        {
            SetPwCaretIndex(Pin4Input, Pin4Input.SecurePassword.Length, 0);
            Pin4Input.Focus();
            return;
        }
        
        if (!Pin5InputPlain.IsFocused) return;
        SetPwCaretIndex(Pin5Input, Pin5Input.SecurePassword.Length, 0);
        Pin5Input.Focus();
    }

    /// <summary>
    /// Works like HandlePinInputFocus but toward the plain row, with one difference: when none of
    /// the first five PasswordBoxes is focused, the last plain box gets focus regardless.
    /// </summary>
    private void HandlePinInputPlainFocus()
    {
        // FOKUS VON PinInput AUF PinInputPlain SETZEN
        if (Pin0Input.IsFocused)
        {
            Pin0InputPlain.CaretIndex = Pin0InputPlain.Text.Length;
            Pin0InputPlain.Focus();
            return;
        }

        if (Pin1Input.IsFocused)
        {
            Pin1InputPlain.CaretIndex = Pin1InputPlain.Text.Length;
            Pin1InputPlain.Focus();
            return;
        }

        if (Pin2Input.IsFocused)
        {
            Pin2InputPlain.CaretIndex = Pin2InputPlain.Text.Length;
            Pin2InputPlain.Focus();
            return;
        }

        if (Pin3Input.IsFocused)
        {
            Pin3InputPlain.CaretIndex = Pin3InputPlain.Text.Length;
            Pin3InputPlain.Focus();
            return;
        }

        if (Pin4Input.IsFocused)
        {
            Pin4InputPlain.CaretIndex = Pin4InputPlain.Text.Length;
            Pin4InputPlain.Focus();
            return;
        }

        Pin5InputPlain.CaretIndex = Pin5InputPlain.Text.Length;
        Pin5InputPlain.Focus();
    }

    /// <summary>
    /// Calls the non-public instance method Select(start, length) of PasswordBox by reflection;
    /// with length 0 it only places the caret at start.
    /// </summary>
    private static void SetPwCaretIndex(PasswordBox passwordBox, int start, int length)
    {
        try
        {
            // The ?. skips the call when no such method is found, and any exception from the
            // invocation is caught and dropped, so a failed caret move never stops the focus
            // change that follows.
            passwordBox
                .GetType()
                .GetMethod(
                    "Select",
                    BindingFlags.Instance
                    | BindingFlags.NonPublic)
                ?.Invoke(passwordBox, [start, length]);
        }
        catch (Exception)
        {
            // ignored
        }
    }
}

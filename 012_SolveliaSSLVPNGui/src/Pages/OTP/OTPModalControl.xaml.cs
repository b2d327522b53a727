/*
 * Code behind for a six-box one-time-code entry where each box OTP0InputPlain to OTP5InputPlain
 * takes one digit. While the control is loaded, every box's TextChanged handler validates its text
 * and moves focus forward once it holds one digit. Boxes one to five also get a key handler that
 * sends focus back to the previous box when Backspace is pressed in an empty box. All handlers are
 * attached on Loaded and detached on Unloaded, so they only act while the control is in the visual
 * tree. A later load attaches them again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Pages.OTP;

/// <summary>
/// Code behind for <see cref="OTPModalControl" />
/// </summary>
public partial class OTPModalControl : UserControl
{
    #region constructor

    /// <summary>
    /// Default constructor.
    /// </summary>
    public OTPModalControl()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    #endregion constructor

    #region methods

    /// <summary>
    /// Called on Loaded rather than from the constructor, so each load attaches the handlers once.
    /// Undone in OnUnloaded.
    /// </summary>
    private void RegisterEvents()
    {
        // Unloaded is subscribed here rather than in the constructor so that UnregisterEvents can
        // remove it in the same pass as the input handlers.
        Unloaded += OnUnloaded;

        RegisterPlainOTPInputEvents();
    }

    private void UnregisterEvents()
    {
        Unloaded -= OnUnloaded;

        UnregisterPlainOTPInputEvents();
    }

    private void RegisterPlainOTPInputEvents()
    {
        OTP0InputPlain.TextChanged += OnOTP0InputPlainChanged;
        OTP1InputPlain.TextChanged += OnOTP1InputPlainChanged;
        OTP2InputPlain.TextChanged += OnOTP2InputPlainChanged;
        OTP3InputPlain.TextChanged += OnOTP3InputPlainChanged;
        OTP4InputPlain.TextChanged += OnOTP4InputPlainChanged;
        OTP5InputPlain.TextChanged += OnOTP5InputPlainChanged;

        // Box 0 gets no back-focus handler because no box comes before it. PreviewKeyDown fires
        // before the TextBox applies Backspace, so the length check sees the text as it was before
        // the key.
        OTP1InputPlain.PreviewKeyDown += OnOTP1InputPlainPreviewKeyUp;
        OTP2InputPlain.PreviewKeyDown += OnOTP2InputPlainPreviewKeyUp;
        OTP3InputPlain.PreviewKeyDown += OnOTP3InputPlainPreviewKeyUp;
        OTP4InputPlain.PreviewKeyDown += OnOTP4InputPlainPreviewKeyUp;
        OTP5InputPlain.PreviewKeyDown += OnOTP5InputPlainPreviewKeyUp;
    }

    /// <summary>
    /// This must detach exactly the handlers attached in RegisterPlainOTPInputEvents. A handler
    /// left attached would fire twice after the next load adds it again.
    /// </summary>
    private void UnregisterPlainOTPInputEvents()
    {
        OTP0InputPlain.TextChanged -= OnOTP0InputPlainChanged;
        OTP1InputPlain.TextChanged -= OnOTP1InputPlainChanged;
        OTP2InputPlain.TextChanged -= OnOTP2InputPlainChanged;
        OTP3InputPlain.TextChanged -= OnOTP3InputPlainChanged;
        OTP4InputPlain.TextChanged -= OnOTP4InputPlainChanged;
        OTP5InputPlain.TextChanged -= OnOTP5InputPlainChanged;

        OTP1InputPlain.PreviewKeyDown -= OnOTP1InputPlainPreviewKeyUp;
        OTP2InputPlain.PreviewKeyDown -= OnOTP2InputPlainPreviewKeyUp;
        OTP3InputPlain.PreviewKeyDown -= OnOTP3InputPlainPreviewKeyUp;
        OTP4InputPlain.PreviewKeyDown -= OnOTP4InputPlainPreviewKeyUp;
        OTP5InputPlain.PreviewKeyDown -= OnOTP5InputPlainPreviewKeyUp;
    }

    #endregion methods

    #region event handler

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        RegisterEvents();

        // Putting the caret after any existing text keeps typing from inserting in front of a
        // digit already in the first box.
        OTP0InputPlain.CaretIndex = OTP0InputPlain.Text.Length;
        OTP0InputPlain.Focus();
    }

    private void OnUnloaded(object sender,
                            RoutedEventArgs e)
    {
        UnregisterEvents();
    }

    /// <summary>
    /// Example: "a" is cleared and focus stays put. "7" has length 1, so focus moves to the next
    /// box. A pasted "12" is all digits but has length 2, so it is kept and focus does not move.
    /// </summary>
    private static void InsertAndFocus(TextBox source,
                                       FrameworkElement nextElement)
    {
        // Check if the TextBox has only digits or is empty, else clear it
        if (!string.IsNullOrEmpty(source.Text))
        {
            var userInputIsValid = source.Text.All(c => c is >= '0' and <= '9');

            if (!userInputIsValid)
            {
                // Clearing the text raises TextChanged again. That second pass sees empty text,
                // skips validation and does not move focus.
                source.Text = string.Empty;
                return;
            }
        }

        // set focus to next entry field
        if (source.Text.Length == 1)
        {
            // The last box passes null as its next element, so the null-conditional call leaves
            // focus where it is.
            nextElement?.Focus();
        }
    }

    private static void HandleTextBoxInput(object sender,
                                           TextBox source,
                                           FrameworkElement nextElement)
    {
        // Only the sender's type is checked. The box that is validated is always the one given in
        // source.
        if (sender is not TextBox)
        {
            return;
        }

        InsertAndFocus(source,
                       nextElement);
    }

    private static void HandleTextBoxBackFocus(object sender,
                                               KeyEventArgs e,
                                               TextBox lastElement)
    {
        if (sender is not TextBox thisTextBox)
        {
            return;
        }

        // Example: with "5" in box 3, the first Backspace sees length 1, so the TextBox deletes
        // the digit and focus stays. A second Backspace sees length 0 and moves focus to box 2.
        if (e.Key == Key.Back && thisTextBox.Text.Length == 0)
        {
            lastElement.Focus();
        }
    }

    private void OnOTP0InputPlainChanged(object sender,
                                          RoutedEventArgs e)
    {
        HandleTextBoxInput(sender,
                           OTP0InputPlain,
                           OTP1InputPlain);
    }

    private void OnOTP1InputPlainChanged(object sender,
                                          RoutedEventArgs e)
    {
        HandleTextBoxInput(sender,
                           OTP1InputPlain,
                           OTP2InputPlain);
    }

    private void OnOTP2InputPlainChanged(object sender,
                                          RoutedEventArgs e)
    {
        HandleTextBoxInput(sender,
                           OTP2InputPlain,
                           OTP3InputPlain);
    }

    private void OnOTP3InputPlainChanged(object sender,
                                          RoutedEventArgs e)
    {
        HandleTextBoxInput(sender,
                           OTP3InputPlain,
                           OTP4InputPlain);
    }

    private void OnOTP4InputPlainChanged(object sender,
                                          RoutedEventArgs e)
    {
        HandleTextBoxInput(sender,
                           OTP4InputPlain,
                           OTP5InputPlain);
    }

    private void OnOTP5InputPlainChanged(object sender,
                                          RoutedEventArgs e)
    {
        // The sixth box has no successor, so null is passed and InsertAndFocus only validates its
        // text.
        HandleTextBoxInput(sender,
                           OTP5InputPlain,
                           null);
    }

    /// <summary>
    /// Despite the KeyUp in its name, this handler is attached to PreviewKeyDown, so it runs before
    /// the key reaches the box.
    /// </summary>
    private void OnOTP1InputPlainPreviewKeyUp(object sender,
                                               KeyEventArgs e)
    {
        HandleTextBoxBackFocus(sender,
                               e,
                               OTP0InputPlain);
    }

    private void OnOTP2InputPlainPreviewKeyUp(object sender,
                                               KeyEventArgs e)
    {
        HandleTextBoxBackFocus(sender,
                               e,
                               OTP1InputPlain);
    }

    private void OnOTP3InputPlainPreviewKeyUp(object sender,
                                               KeyEventArgs e)
    {
        HandleTextBoxBackFocus(sender,
                               e,
                               OTP2InputPlain);
    }

    private void OnOTP4InputPlainPreviewKeyUp(object sender,
                                               KeyEventArgs e)
    {
        HandleTextBoxBackFocus(sender,
                               e,
                               OTP3InputPlain);
    }

    private void OnOTP5InputPlainPreviewKeyUp(object sender,
                                               KeyEventArgs e)
    {
        HandleTextBoxBackFocus(sender,
                               e,
                               OTP4InputPlain);
    }

    #endregion event handler
}

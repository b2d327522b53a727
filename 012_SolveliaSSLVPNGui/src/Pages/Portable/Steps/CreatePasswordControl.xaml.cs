/*
 * Code-behind for the password creation step, which colours each of its two password boxes'
 * borders when they lose focus: one colour when empty, another when something was typed. Focus
 * handlers are attached in OnRender and detached in OnUnloaded, while Loaded and Unloaded attach
 * and detach the clipboard handling extensions on both boxes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Inputs;

namespace Solvelia.SSLVPN.Gui.Pages.Portable.Steps;

public partial class CreatePasswordControl : UserControl
{
    /// <summary>
    /// Strings passed to GetHexColor to obtain the two border colours.
    /// </summary>
    private const string SP_RED         = "SolveliaRedBrush";
    private const string CONNECT_GREEN = "Connected";

    public CreatePasswordControl()
    {
        InitializeComponent();
    }

    private void RegisterEvents()
    {
        Loaded                    += OnLoaded;
        PasswordInput.LostFocus      += OnPasswordInputLostFocus;
        PasswordInputRepeat.LostFocus += OnPasswordInputRepeatLostFocus;
        Unloaded                  += OnUnloaded;
    }

    private void UnregisterEvents()
    {
        Loaded               -= OnLoaded;
        PasswordInput.LostFocus -= OnPasswordInputLostFocus;
        PasswordInputRepeat.LostFocus -= OnPasswordInputRepeatLostFocus;
        Unloaded             -= OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        PasswordInput?.AttachClipboardHandling();
        PasswordInputRepeat?.AttachClipboardHandling();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        UnregisterEvents();

        PasswordInput?.DetachClipboardHandling();
        PasswordInputRepeat?.DetachClipboardHandling();
    }

    private void OnPasswordInputLostFocus(object sender, RoutedEventArgs e)
    {
        // SecurePassword.Length gives the character count without exposing the text; a length of 0
        // gets the red-named colour and returns early.
        if (PasswordInput.SecurePassword.Length == 0)
        {
            PasswordInput.BorderBrush = new SolidColorBrush(
                SP_RED.GetHexColor().ConvertToColor(true));
            return;
        }

        PasswordInput.BorderBrush = new SolidColorBrush(
            CONNECT_GREEN.GetHexColor().ConvertToColor());
    }

    private void OnPasswordInputRepeatLostFocus(object sender, RoutedEventArgs e)
    {
        // Same check as for the first box, applied independently to the repeat box; the two values
        // are not compared here.
        if (PasswordInputRepeat.SecurePassword.Length == 0)
        {
            PasswordInputRepeat.BorderBrush = new SolidColorBrush(
                SP_RED.GetHexColor().ConvertToColor(true));
            return;
        }

        PasswordInputRepeat.BorderBrush = new SolidColorBrush(
            CONNECT_GREEN.GetHexColor().ConvertToColor());
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);

        // Handlers are hooked up on render, after InitializeComponent has created the named boxes,
        // and focus then moves to the first box.
        RegisterEvents();
        PasswordInput.Focus();
    }
}

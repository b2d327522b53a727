using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Inputs;

/// <summary>
/// Makes a password box's secret bindable: every change hands a copy of the box's
/// <see cref="PasswordBox.SecurePassword"/> to the bound view model property, so the secret never
/// becomes a plain string.
/// </summary>
public static class SecureInput
{
    public static readonly DependencyProperty SecurePasswordProperty =
        DependencyProperty.RegisterAttached("SecurePassword",
                                            typeof(SecureString),
                                            typeof(SecureInput),
                                            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSecurePasswordChanged));

    public static SecureString? GetSecurePassword(DependencyObject element)
    {
        return (SecureString?)element.GetValue(SecurePasswordProperty);
    }

    public static void SetSecurePassword(DependencyObject element, SecureString? value)
    {
        element.SetValue(SecurePasswordProperty, value);
    }

    /// <summary>
    /// Subscribes once, when the binding first sets the value; the box itself is never written
    /// from the view model.
    /// </summary>
    private static void OnSecurePasswordChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
        if (element is PasswordBox passwordBox)
        {
            passwordBox.PasswordChanged -= OnPasswordChanged;
            passwordBox.PasswordChanged += OnPasswordChanged;
        }
    }

    private static void OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        var passwordBox = (PasswordBox)sender;
        SetSecurePassword(passwordBox, passwordBox.SecurePassword.Copy());
    }
}

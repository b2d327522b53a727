/*
 * Code-behind for the Wg options view. When the IP address box loses focus while empty, its border
 * turns red; once it has text, the default border is restored. The focus handler and Unloaded are
 * attached on Loaded, and everything is detached together on Unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using Solvelia.SSLVPN.Gui.Extensions;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.OptionsStep;

/// <summary>
/// Interaction logic for WgOptionsStepControl.xaml
/// </summary>
public partial class WgOptionsStepControl : UserControl
{
    #region Constants
    /// <summary>
    /// These are resource keys, not colors; they are resolved through GetHexColor on each focus
    /// loss.
    /// </summary>
    private const string SP_RED = "SolveliaRedBrush";
    private const string COMMON_BORDER_COLOR = "DefaultItemBorderBrush";
    #endregion

    public WgOptionsStepControl()
    {
        InitializeComponent();

        Loaded += OnLoaded;
    }

    #region Event methods
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        RegisterEvents();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        UnregisterEvents();
    }

    /// <summary>
    /// Unloaded is attached here rather than in the constructor, so its cleanup runs only after a
    /// load has attached the handlers.
    /// </summary>
    private void RegisterEvents()
    {
        IpAddressInputBox.LostFocus += OnIpAddressInputTextBoxLostFocus;
        Unloaded += OnUnloaded;
    }

    /// <summary>
    /// Loaded is detached as well, so after an unload a later Loaded does not attach the handlers
    /// again.
    /// </summary>
    private void UnregisterEvents()
    {
        Loaded -= OnLoaded;
        IpAddressInputBox.LostFocus -= OnIpAddressInputTextBoxLostFocus;
        Unloaded -= OnUnloaded;
    }

    /// <summary>
    /// Checks only for empty text, not for address format. A new brush is built from the resource's
    /// hex color on each focus loss.
    /// </summary>
    private void OnIpAddressInputTextBoxLostFocus(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrEmpty(IpAddressInputBox.Text))
        {
            IpAddressInputBox.BorderBrush = new System.Windows.Media.SolidColorBrush(
                ApplicationResourceExtension.GetHexColor(SP_RED).ConvertToColor(true));
        }
        else
        {
            IpAddressInputBox.BorderBrush = new System.Windows.Media.SolidColorBrush(
                ApplicationResourceExtension.GetHexColor(COMMON_BORDER_COLOR).ConvertToColor(true));
        }
    }
    #endregion
}

using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;
/// <summary>
/// Interaction logic for AppearanceTabControl.xaml
/// </summary>
public partial class AppearanceTabControl : UserControl
{
    /// <summary>
    /// Layout only; no logic.
    /// </summary>
    public AppearanceTabControl()
    {
        InitializeComponent();
    }
}

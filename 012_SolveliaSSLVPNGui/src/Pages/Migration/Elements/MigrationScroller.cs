/*
 * A scroll viewer for the migration page that adds a bindable SelectAllEnabled flag, registered as
 * a dependency property with a default of true so XAML can set, style or bind it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Elements;
internal class MigrationScroller : ScrollViewer
{
    public static readonly DependencyProperty SelectAllEnabledProperty = DependencyProperty.Register("SelectAllEnabled", typeof(bool), typeof(MigrationScroller), new PropertyMetadata(true));

    public bool SelectAllEnabled
    {
        get => (bool)GetValue(SelectAllEnabledProperty);
        set => SetValue(SelectAllEnabledProperty, value);
    }
}

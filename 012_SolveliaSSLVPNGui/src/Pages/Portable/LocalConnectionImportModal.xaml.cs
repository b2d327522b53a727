/*
 * Code-behind for the local connection import modal; its constructor only loads the XAML markup
 * defined for it.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Logging.Loggers;

namespace Solvelia.SSLVPN.Gui.Pages.Portable;

public partial class LocalConnectionImportModal : UserControl
{
    public LocalConnectionImportModal()
    {
        InitializeComponent();
    }
}

/*
 * Returns a delegate that wraps a caller-supplied callback and exception argument in a new
 * OpenFileDialogCommand. It needs no services, so it takes no service provider.
 */
using Solvelia.SSLVPN.Gui.Commands;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Cloud;
using Solvelia.SSLVPN.Gui.Pages.Cloud.CloudTabs;
using Solvelia.SSLVPN.Gui.Pages.Editor;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Windows;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories
{
    internal static class FileCommandFactory
    {
        public static CreateCommand<Action<object>> CreateOpenFileDialogCommand()
        {
            return new((callback, exception) => new OpenFileDialogCommand(callback, exception));
        }
    }
}

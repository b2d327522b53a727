/*
 * Carries two functions that each map a ConnectionObject to a VmBase, letting the main window
 * build connection-specific view models on demand.
 */
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainWindowContextWrappers
{
    public class MainWindowCreateNavigationContextWrapper
    {
        public MainWindowCreateNavigationContextWrapper(Func<ConnectionObject, VmBase> otpModalControlVmFactory, Func<ConnectionObject, VmBase> resetLoginDataNavigatorFactory)
        {
            OtpModalControlVmFactory = otpModalControlVmFactory;
            ResetLoginDataNavigatorFactory = resetLoginDataNavigatorFactory;
        }

        /// <summary>
        /// Both properties are get-only, so the functions chosen at construction cannot be swapped
        /// later.
        /// </summary>
        public Func<ConnectionObject, VmBase> OtpModalControlVmFactory { get; }

        public Func<ConnectionObject, VmBase> ResetLoginDataNavigatorFactory { get; }
    }
}

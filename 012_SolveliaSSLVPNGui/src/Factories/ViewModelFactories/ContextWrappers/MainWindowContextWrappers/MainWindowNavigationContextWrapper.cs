/*
 * Bundles the navigators the main window uses: eight plain INavigator instances, three
 * IParameterNavigator<ConnectionObject> instances that take a connection when navigating, and one
 * function that builds a VmBase from a ConnectionObject. All members are get-only and set once in
 * the constructor.
 */
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainWindowContextWrappers
{
    public class MainWindowNavigationContextWrapper
    {
        /// <summary>
        /// Arguments are bound by position, and eight parameters share the INavigator type, so
        /// swapping two of them at a call site still compiles but wires the wrong navigator to the
        /// property. The same risk applies to the three IParameterNavigator&lt;ConnectionObject&gt;
        /// parameters. Parameter names do not always match property names, for example
        /// pinCreateModalNavigator is stored in CreatePinModalNavigator, so follow the assignments
        /// below.
        /// </summary>
        public MainWindowNavigationContextWrapper(INavigator collapsedNavigator, INavigator mainLayoutNavigator, INavigator migrantionlayoutNavigator,
            INavigator timedErroModalNavigator, INavigator blockShutdownModalNavigator, INavigator informationModalNavigator, INavigator minToMaxSizeNavigator, INavigator blockResetOnAuthFailNavigator,
            Func<ConnectionObject, VmBase> resetLoginDataNavigatorVmFactory, IParameterNavigator<ConnectionObject> pinModalNavigator, IParameterNavigator<ConnectionObject> pinCreateModalNavigator,
            IParameterNavigator<ConnectionObject> undefinedCredentialsModalNavigator)
        {
            CollapsedNavigator = collapsedNavigator;
            MainLayoutNavigator = mainLayoutNavigator;
            MigrationNavigator = migrantionlayoutNavigator;
            TimedErrorModalNavigator = timedErroModalNavigator;
            BlockShutDownModalNavigator = blockShutdownModalNavigator;
            InformationModalNavigator = informationModalNavigator;
            MinToMaxSizeNavigator = minToMaxSizeNavigator;
            BlockResetOnAuthFailNavigator = blockResetOnAuthFailNavigator;
            ResetLoginDataNavigatorVmFactory = resetLoginDataNavigatorVmFactory;
            PinModalNavigator = pinModalNavigator;
            CreatePinModalNavigator = pinCreateModalNavigator;
            UndefinedCredentialsModalNavigator = undefinedCredentialsModalNavigator;
        }

        public INavigator CollapsedNavigator { get; }

        public INavigator MainLayoutNavigator { get; }

        public INavigator MigrationNavigator { get; }

        public INavigator TimedErrorModalNavigator { get; }

        public INavigator BlockShutDownModalNavigator { get; }

        public INavigator InformationModalNavigator { get; }

        public INavigator MinToMaxSizeNavigator { get; }

        public INavigator BlockResetOnAuthFailNavigator { get; }

        /// <summary>
        /// Has the same Func&lt;ConnectionObject, VmBase&gt; shape as
        /// ResetLoginDataNavigatorFactory in MainWindowCreateNavigationContextWrapper. Nothing
        /// shown requires the two to hold the same function.
        /// </summary>
        public Func<ConnectionObject, VmBase> ResetLoginDataNavigatorVmFactory { get; }

        public IParameterNavigator<ConnectionObject> PinModalNavigator { get; }

        public IParameterNavigator<ConnectionObject> CreatePinModalNavigator { get; }

        public IParameterNavigator<ConnectionObject> UndefinedCredentialsModalNavigator { get; }
    }
}

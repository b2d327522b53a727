using System.Windows.Threading;
using Solvelia.SSLVPN.CustomBootstrapper.ViewModels;
using WixToolset.Mba.Core;

[assembly: BootstrapperApplicationType(typeof(Solvelia.SSLVPN.CustomBootstrapper.CustomBootstrapperApplication))]

namespace Solvelia.SSLVPN.CustomBootstrapper {
    /// <summary>
    /// The class the Burn engine creates when it loads this assembly from the bundle. Run shows
    /// the wizard, or runs silently, until the setup is over and then quits the engine.
    /// </summary>
    public class CustomBootstrapperApplication : BootstrapperApplication {
        public CustomBootstrapperApplication(IEngine engine, IBootstrapperCommand command) : base(engine, command) { }

        public override void Run() {
            var exitCode = 0;
            var dispatcher = Dispatcher.CurrentDispatcher;
            var mainWindowVm = new MainWindowVm(this);

            mainWindowVm.Finished += code => {
                exitCode = code;
                dispatcher.InvokeShutdown();
            };
            dispatcher.UnhandledException += (_, e) => {
                mainWindowVm.ShowUiError(e.Exception);
                e.Handled = true;
            };

            if (!mainWindowVm.IsSilent && !mainWindowVm.Cli.ShowLicense) {
                new MainWindow(mainWindowVm).Show();
            }

            dispatcher.BeginInvoke(mainWindowVm.Start);
            Dispatcher.Run();

            Engine.Quit(exitCode);
        }
    }
}

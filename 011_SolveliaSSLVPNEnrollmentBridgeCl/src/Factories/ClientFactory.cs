/*
 * Registers the client's services with a dependency injection container: the pipe client and its
 * handler, the view models, and the main window and enrollment dialog with their view models set
 * as DataContext. ConfigureDebugServices adds only RegistryWriter and is wired in by
 * StartupExtension.CreateDebugBuilder.
 */
using System.Runtime.Versioning;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.EnrollmentBridge.Client.ViewModels;
using Solvelia.SSLVPN.EnrollmentBridge.Core;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Handler;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Pipe;
using Solvelia.SSLVPN.EnrollmentBridge.Client.Views;
using System.Windows;
using Solvelia.SSLVPN.EnrollmentBridge.Client.Install;
using Solvelia.SSLVPN.EnrollmentBridge.Client.ViewModels.DIalog;
using Solvelia.SSLVPN.EnrollmentBridge.Client.Views.DIalog;

namespace Solvelia.SSLVPN.EnrollmentBridge.Client.Factories;

[SupportedOSPlatform("Windows")]
public static class ClientFactory
{
    public static void ConfigureServices(IServiceCollection services)
    {
        try
        {
            services.AddSingleton<AsyncPipeClient>();
            // The handler is built from the same singleton AsyncPipeClient the container holds, so
            // every consumer of either shares one pipe client instance.
            services.AddSingleton<PipeHandler>(provider =>
            {
                var pipeClient = provider.GetRequiredService<AsyncPipeClient>();
                return new PipeHandler(pipeClient);
            });
            services.AddSingleton<MainWindowViewModel>();
            services.AddSingleton<ConsoleLogHandler>();
            // Scoped, unlike the other view models; the dialog factory below resolves it through
            // the provider that builds the singleton dialog.
            services.AddScoped<EnrollmentInformationDialogViewModel>();
            // Each window receives its view model inside the factory, so bindings already have a
            // DataContext when the window is returned.
            services.AddSingleton<MainWindow>(provider => new MainWindow
            {
                DataContext = provider.GetRequiredService<MainWindowViewModel>()
            });
            services.AddSingleton<EnrollmentInformationDialog>(provider => new EnrollmentInformationDialog
            {
                DataContext = provider.GetRequiredService<EnrollmentInformationDialogViewModel>()
            });
        }
        catch (Exception ex)
        {
            // Registration exceptions do not reach the caller; a fixed message and the value 1 go
            // to ConsoleLogger.LogErrorAndCloseApplication, and the exception itself is not
            // logged.
            ConsoleLogger.LogErrorAndCloseApplication("An error occured setting up services", 1);
        }
    }

    public static void ConfigureDebugServices(IServiceCollection services)
    {
        try 
        {
            // Only RegistryWriter is added here; its constructor opens the registry, so that work
            // happens when the container first resolves it, not at registration.
            services.AddSingleton<RegistryWriter>();
        }
        catch (Exception ex)
        {
            ConsoleLogger.LogErrorAndCloseApplication("An error occured setting up services", 1);
        }
    }
}

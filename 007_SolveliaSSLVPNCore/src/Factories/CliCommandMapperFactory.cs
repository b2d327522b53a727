/*
 * Registers a transient CliCommandMapper with the host. Each time it is resolved, it gets a fresh
 * dictionary that maps each CliOptionType to a delegate building the matching command from
 * services in the resolving provider. Because the values are lambdas, a command and its
 * dependencies are only resolved when its delegate is invoked. A missing registration therefore
 * throws from GetRequiredService at that moment, not when the mapper is created.
 * ConfigureCliCommandMapper must be called on the host builder before Build for the mapper to be
 * resolvable.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.ComandLine;
using Solvelia.SSLVPN.Core.ComandLine.Commands;
using Solvelia.SSLVPN.Core.Stores;

namespace Solvelia.SSLVPN.Core.Factories;

public static class CliCommandMapperFactory
{
    #region Methods

    #region Settings

    /// <summary>
    /// The collection initializer calls Add for each entry, so listing the same CliOptionType twice
    /// throws ArgumentException each time the table is built. Every lambda captures the provider
    /// passed in here, so commands are built from that provider's services, including its scope.
    /// </summary>
    private static Dictionary<CliOptionType, Func<ICliCommand>> CreateCliCommands(IServiceProvider sericeProvider)
    {
        return new Dictionary<CliOptionType, Func<ICliCommand>>
        {
            {CliOptionType.Help, () => CreateHelpCliCommand(sericeProvider)},

            {CliOptionType.Migrate, () => CreateMigrateCliCommand(sericeProvider)},
            {CliOptionType.MigrateSystem, () => CreateMigrateSystemCliCommand(sericeProvider)},

            {CliOptionType.Import, () => CreateImportCliCommand(sericeProvider)},
            {CliOptionType.ImportSys, () => CreateImportSysCliCommand(sericeProvider) },
            {CliOptionType.ExportLog, () => CreateExportLogCliCommand(sericeProvider)},

            {CliOptionType.PreventDnsLeaks, () => CreatePreventDnsLeaksCliCommand(sericeProvider)},
            {CliOptionType.AutoUpdate, () => CreateAutoUpdateCliCommand(sericeProvider)},
            {CliOptionType.BlockPasswordReset, () => CreateBlockPasswordResetCliCommand(sericeProvider)},
            {CliOptionType.SplitDNS, () => CreateSplitDnsCliCommand(sericeProvider)},
            {CliOptionType.ShowUpdateDialog, () => CreateShowUpdateDialogCliCommand(sericeProvider)}
        };
    }

    #endregion Settings

    #region Commands

    private static HelpCliCommand CreateHelpCliCommand(IServiceProvider serviceProvider)
    {
        // Help is the only command built from the logger factory alone.
        return new HelpCliCommand(serviceProvider.GetRequiredService<ILoggerFactory>());
    }

    private static MigrateCliCommand CreateMigrateCliCommand(IServiceProvider serviceProvider)
    {
        // Migrate and MigrateSystem take the same four services in the same order. The order must
        // match their constructor parameters because GetRequiredService resolves by type, not by
        // name.
        return new MigrateCliCommand(serviceProvider.GetRequiredService<ILoggerFactory>(),
                                     serviceProvider.GetRequiredService<IAppSettingsHandler>(),
                                     serviceProvider.GetRequiredService<IConnectionHandler>(),
                                     serviceProvider.GetRequiredService<IConnectionStore>());
    }

    private static MigrateSystemCliCommand CreateMigrateSystemCliCommand(IServiceProvider serviceProvider)
    {
        return new MigrateSystemCliCommand(serviceProvider.GetRequiredService<ILoggerFactory>(),
                                           serviceProvider.GetRequiredService<IAppSettingsHandler>(),
                                           serviceProvider.GetRequiredService<IConnectionHandler>(),
                                           serviceProvider.GetRequiredService<IConnectionStore>());
    }

    private static ImportCliCommand CreateImportCliCommand(IServiceProvider serviceProvider)
    {
        return new ImportCliCommand(serviceProvider.GetRequiredService<ILoggerFactory>(),
                                    serviceProvider.GetRequiredService<IConnectionHandler>());
    }

    private static ImportSysCliCommand CreateImportSysCliCommand(IServiceProvider serviceProvider)
    {
        return new ImportSysCliCommand(serviceProvider.GetRequiredService<ILoggerFactory>(),
                                       serviceProvider.GetRequiredService<IConnectionHandler>());
    }

    private static ExportLogCliCommand CreateExportLogCliCommand(IServiceProvider serviceProvider)
    {
        return new ExportLogCliCommand(serviceProvider.GetRequiredService<ILoggerFactory>(),
                                       serviceProvider.GetRequiredService<IDatabaseHandler>());
    }

    private static PreventDnsLeaksCliCommand CreatePreventDnsLeaksCliCommand(IServiceProvider serviceProvider)
    {
        // The five settings commands take IAppSettingsHandler first and the logger factory second.
        // This is the reverse of the order the other commands use, so check the constructor when
        // adding one.
        return new PreventDnsLeaksCliCommand(serviceProvider.GetRequiredService<IAppSettingsHandler>(),
                                             serviceProvider.GetRequiredService<ILoggerFactory>());
    }

    private static AutoUpdateCliCommand CreateAutoUpdateCliCommand(IServiceProvider serviceProvider)
    {
        return new AutoUpdateCliCommand(serviceProvider.GetRequiredService<IAppSettingsHandler>(),
                                        serviceProvider.GetRequiredService<ILoggerFactory>());
    }

    private static BlockPasswordResetCliCommand CreateBlockPasswordResetCliCommand(IServiceProvider serviceProvider)
    {
        return new BlockPasswordResetCliCommand(serviceProvider.GetRequiredService<IAppSettingsHandler>(),
                                                serviceProvider.GetRequiredService<ILoggerFactory>());
    }

    private static SplitDnsCliCommand CreateSplitDnsCliCommand(IServiceProvider serviceProvider)
    {
        return new SplitDnsCliCommand(serviceProvider.GetRequiredService<IAppSettingsHandler>(),
                                      serviceProvider.GetRequiredService<ILoggerFactory>());
    }

    private static ShowUpdateDialogCliCommand CreateShowUpdateDialogCliCommand(IServiceProvider serviceProvider)
    {
        return new ShowUpdateDialogCliCommand(serviceProvider.GetRequiredService<IAppSettingsHandler>(),
                                              serviceProvider.GetRequiredService<ILoggerFactory>());
    }

    /// <summary>
    /// Extension method. The ConfigureServices callback runs when the host is built, not when this
    /// method is called.
    /// </summary>
    public static IHostBuilder ConfigureCliCommandMapper(this IHostBuilder hostBuilder)
    {
        return hostBuilder.ConfigureServices((context, services) =>
        {
            // With a transient lifetime, each resolution creates a new CliCommandMapper and a new
            // dictionary. No table is shared between consumers.
            services.AddTransient((sericeProvider) =>
            {
                return new CliCommandMapper(CreateCliCommands(sericeProvider));
            });
        });
    }

    #endregion Commands

    #endregion Methods
}

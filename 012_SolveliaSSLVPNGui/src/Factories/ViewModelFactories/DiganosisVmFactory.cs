using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Pages.Diagnosis;
using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

/// <summary>
/// Factory class providing methods to create various ViewModels for diagnosis page.
/// This allows dependency injection of services and states into the ViewModels.
/// </summary>
internal static class DiganosisVmFactory
{
    #region Public Methods

    /// <summary>
    /// Creates a new instance of the DiagnosisPageVm ViewModel.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>A new instance of the DiagnosisPageVm ViewModel.</returns>
    public static DiagnosisPageVm CreateDiagnosisPageVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        // The connection object is passed in by the caller, so this factory fits a Func-style
        // registration that takes one extra argument, not a plain service registration.
        return new DiagnosisPageVm(serviceProvider.GetRequiredService<IDiagnosisHandler>(),
                                   connectionObject,
                                   DiagnosisCommandFactory.CreateDiagnosisCommand(serviceProvider),
                                   DiagnosisCommandFactory.CreateNavigateHomePageCommand(serviceProvider));
    }

    /// <summary>
    /// Same as the standard diagnosis page, but with the portable diagnosis command; navigating
    /// home uses the shared command.
    /// </summary>
    public static DiagnosisPageVm CreatePortableDiagnosisPageVm(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        return new DiagnosisPageVm(serviceProvider.GetRequiredService<IDiagnosisHandler>(),
                                   connectionObject,
                                   DiagnosisCommandFactory.CreatePortablDiagnosisCommand(serviceProvider),
                                   DiagnosisCommandFactory.CreateNavigateHomePageCommand(serviceProvider));
    }
    #endregion Public Methods
}

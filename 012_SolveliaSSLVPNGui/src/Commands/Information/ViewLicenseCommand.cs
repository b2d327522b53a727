using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Navigators;

namespace Solvelia.SSLVPN.Gui.Commands.Information;

/// <summary>
/// Shows the text of one licence in the information page's tab area.
/// </summary>
internal class ViewLicenseCommand : BaseCommandAsync
{
    private readonly LicenseTypes _licenseTypes;
    private readonly IParameterNavigator<LicenseTypes> _licenseViewNavigator;

    public ViewLicenseCommand(LicenseTypes licenseTypes, IParameterNavigator<LicenseTypes> licenseViewNavigator, Action<Exception> exception)
        : base(exception)
    {
        _licenseTypes = licenseTypes;
        _licenseViewNavigator = licenseViewNavigator;
    }

    protected override Task ExecuteAsync(object? parameter)
    {
        _licenseViewNavigator.Navigate(_licenseTypes);
        return Task.CompletedTask;
    }
}

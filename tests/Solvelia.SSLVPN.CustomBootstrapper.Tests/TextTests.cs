using Solvelia.SSLVPN.CustomBootstrapper.Common;
using Solvelia.SSLVPN.CustomBootstrapper.Properties;
using Solvelia.SSLVPN.CustomBootstrapper.Utils;

namespace Solvelia.SSLVPN.CustomBootstrapper.Tests;

public class TextTests
{
    [Fact]
    public void ErrorHandlerGivesTheTextOfAKnownCodeAndTheUndefinedTextForAnUnknownOne()
    {
        using var handler = new ErrorHandler();

        Assert.Equal(Resources.ResourceManager.GetString("ERROR_INSTALL_FAILURE.de-DE"), handler.GetErrorMessage(ERROR_CODE.ERROR_INSTALL_FAILURE.ToString("x")));
        Assert.Equal(Resources.ResourceManager.GetString("ERROR_INSTALL_TRANSFORM_FAILURE.de-DE"), handler.GetErrorMessage(ERROR_CODE.ERROR_INSTALL_TRANSFORM_FAILURE.ToString("x")));
        Assert.Equal(Resources.ResourceManager.GetString("ERROR_UNDEFINED.de-DE"), handler.GetErrorMessage("80070001"));
    }

    [Fact]
    public void LanguageProviderFallsBackToGermanForAnotherCulture()
    {
        Assert.NotEqual("en-US", System.Globalization.CultureInfo.InstalledUICulture.Name);

        Assert.Equal("Der Solvelia VPN Client läuft noch.\nBitte beenden Sie ihn und starten Sie das Setup erneut.", LanguageProvider.GetString(Constants.CLIENT_RUNNING));
    }
}

using Solvelia.SSLVPN.Common;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Tests;

public class WireguardConfigValidationTests
{
    internal const string Key = "yAnz5TF+lXXJte14tji3zlMNq+hd2rYUIgJBgB3fBmk=";

    internal const string ValidWg =
        "[Interface]\n" +
        "PrivateKey = " + Key + "\n" +
        "Address = 10.8.0.2/32\n" +
        "DNS = 10.8.0.1\n" +
        "[Peer]\n" +
        "PublicKey = " + Key + "\n" +
        "AllowedIPs = 10.8.0.0/24, 192.168.10.0/24\n" +
        "Endpoint = vpn.example.test:51820\n";

    [Fact]
    public void AcceptsInterfaceAndPeer()
    {
        var result = WireguardConfigValidation.GetConfigurationByConfigString(ValidWg, isImport: true);

        Assert.True(result.Valid);
        var config = Assert.IsType<WireguardConfig>(result.Config);
        Assert.Equal("10.8.0.2/32", config.Address);
        Assert.Equal(Key, config.Key);
        Assert.Equal(["10.8.0.0/24", "192.168.10.0/24"], config.AllowedIPs);
        Assert.Equal("51820", Assert.Single(config.RemoteServers).Port);
    }

    [Fact]
    public void RejectsConfigWithoutPeer()
    {
        var result = WireguardConfigValidation.GetConfigurationByConfigString(ValidWg[..ValidWg.IndexOf("[Peer]")], isImport: true);

        Assert.False(result.Valid);
        Assert.Equal(ConfigErrorMessage.MissingRequiredOption, result.Error!.Message);
        Assert.Equal("Peer", result.Error.Option);
    }

    [Fact]
    public void RejectsInvalidEndpointPort()
    {
        var result = WireguardConfigValidation.GetConfigurationByConfigString(ValidWg.Replace(":51820", ":70000"), isImport: true);

        Assert.False(result.Valid);
        Assert.Equal(ConfigErrorMessage.InvalidPort, result.Error!.Message);
    }

    [Fact]
    public void OptionRepeatedInAnotherCaseIsRegroupedOnce()
    {
        // The INI reader treats DNS and dns as one key; regrouping must merge them too, or it
        // parses the same text again without end.
        var result = WireguardConfigValidation.GetConfigurationByConfigString(ValidWg.Replace("DNS = 10.8.0.1\n", "DNS = 10.8.0.1\ndns = 10.8.0.3\n"), isImport: true);

        Assert.True(result.Valid);
    }

    [Fact]
    public void WrittenConfigValidatesAgain()
    {
        var config = (WireguardConfig)WireguardConfigValidation.GetConfigurationByConfigString(ValidWg, isImport: true).Config!;

        var again = WireguardConfigValidation.GetConfigurationByConfigString(config.AsString(), isImport: true);

        Assert.True(again.Valid);
        Assert.Equal(config.AllowedIPs, ((WireguardConfig)again.Config!).AllowedIPs);
    }
}

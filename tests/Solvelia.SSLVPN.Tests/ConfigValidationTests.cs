using Solvelia.SSLVPN.Common;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Tests;

public class ConfigValidationTests
{
    internal const string ValidOvpn =
        "client\n" +
        "dev tun\n" +
        "proto udp\n" +
        "remote vpn.example.test 1194 udp\n" +
        "cipher AES-256-GCM\n" +
        "auth SHA256\n" +
        "auth-user-pass\n" +
        "<ca>\n-----BEGIN CERTIFICATE-----\nQ0E=\n-----END CERTIFICATE-----\n</ca>\n" +
        "<cert>\n-----BEGIN CERTIFICATE-----\nQ0VSVA==\n-----END CERTIFICATE-----\n</cert>\n" +
        "<key>\n-----BEGIN PRIVATE KEY-----\nS0VZ\n-----END PRIVATE KEY-----\n</key>\n";

    [Fact]
    public void AcceptsMinimalConfigWithInlineCertificates()
    {
        var result = ConfigValidation.IsValidOVPNConfig(ValidOvpn);

        Assert.True(result.Valid);
        Assert.True(result.InlineCerts);
        var config = Assert.IsType<OVPNConfig>(result.Config);
        Assert.Equal("vpn.example.test", Assert.Single(config.RemoteServers).Name);
        Assert.StartsWith("-----BEGIN CERTIFICATE-----", config.Ca);
        Assert.Equal("client", Assert.Single(config.UnsupportedOptions));
    }

    [Fact]
    public void RejectsConfigMissingRequiredOption()
    {
        var result = ConfigValidation.IsValidOVPNConfig(ValidOvpn.Replace("dev tun\n", ""));

        Assert.False(result.Valid);
        Assert.Equal(ConfigErrorMessage.MissingRequiredOption, result.Error!.Message);
        Assert.Equal("dev", result.Error.Option);
    }

    [Fact]
    public void RejectsBadValueNamingOptionAndLine()
    {
        var result = ConfigValidation.IsValidOVPNConfig(ValidOvpn.Replace("proto udp\n", "proto udp\ntun-mtu abc\n"));

        Assert.False(result.Valid);
        Assert.Equal(ConfigErrorMessage.NotAnInteger, result.Error!.Message);
        Assert.Equal("tun-mtu", result.Error.Option);
        Assert.Equal(4, result.Error.Line);
    }

    [Fact]
    public void TwoSpacesBetweenArgumentsCountAsOne()
    {
        var result = ConfigValidation.IsValidOVPNConfig(ValidOvpn.Replace("remote vpn.example.test 1194", "remote vpn.example.test  1194"));

        Assert.True(result.Valid);
        Assert.Equal("1194", Assert.Single(((OVPNConfig)result.Config!).RemoteServers).Port);
    }

    [Fact]
    public void WrittenConfigValidatesAgain()
    {
        var config = (OVPNConfig)ConfigValidation.IsValidOVPNConfig(ValidOvpn).Config!;

        var again = ConfigValidation.IsValidOVPNConfig(config.AsString(ignoreUnsupportedOptions: true));

        Assert.True(again.Valid);
        Assert.Equal(config.Cert, ((OVPNConfig)again.Config!).Cert);
        Assert.Equal("AES-256-GCM", ((OVPNConfig)again.Config!).Cipher);
    }
}

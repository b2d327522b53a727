using System.Net;
using Solvelia.SSLVPN.Generators;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Tests;

public class GeneratorAndAddressTests
{
    [Fact]
    public void DeviceKeyPairsAgreeOnASharedSecret()
    {
        byte[]? privateA = null, publicA = null, privateB = null, publicB = null;

        X25519KeyGenerator.GenerateKeyPair(ref privateA, ref publicA);
        X25519KeyGenerator.GenerateKeyPair(ref privateB, ref publicB);

        Assert.Equal(32, publicA!.Length);
        Assert.NotEqual(publicA, publicB);
        Assert.Equal(64, privateA![31] & 0xC0);
        Assert.Equal(NaCl.Curve25519.ScalarMultiplication(privateA, publicB!), NaCl.Curve25519.ScalarMultiplication(privateB!, publicA));
    }

    [Fact]
    public void EndpointsParseAsHostOrAddress()
    {
        Assert.True(IpAddressUtility.IsFQDN("vpn.example.test:51820"));
        Assert.True(IpAddressUtility.TryParseFQDN("vpn.example.test:51820", out var host, out var port));
        Assert.Equal(("vpn.example.test", 51820), (host, port));

        Assert.False(IpAddressUtility.IsFQDN("[fd00::1]:51820"));
        Assert.True(IpAddressUtility.TryParseIPAddress("[fd00::1]:51820", out var address, out var addressPort));
        Assert.Equal((IPAddress.Parse("fd00::1"), 51820), (address, addressPort));
    }

    [Fact]
    public void ExcludedNetworkIsNormalized()
    {
        Assert.Equal("192.168.1.0/24", IpAdressValidator.TryGetValidIpAdress("192.168.1.7/24"));
        Assert.Equal(string.Empty, IpAdressValidator.TryGetValidIpAdress("192.168.1.7/33"));
    }
}

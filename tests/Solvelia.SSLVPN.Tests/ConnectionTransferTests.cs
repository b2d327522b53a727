using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Common;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Tests;

public class ConnectionTransferTests
{
    private static Connection NewOvpnConnection() => new()
    {
        Id = "c1",
        Name = "Office",
        ImportType = ImportTypeEnum.Ovpn,
        Config = ConfigValidation.IsValidOVPNConfig(ConfigValidationTests.ValidOvpn).Config,
        RootCa = "root-ca".ConvertToSecureString(),
        PublicKey = "public".ConvertToSecureString(),
        PrivateKey = "private".ConvertToSecureString(),
        UserName = "alice".ConvertToSecureString(),
        UserPass = "päss wörd".ConvertToSecureString(),
        IsSystemConnection = true,
        ExcludedSSIDs = ["HomeWifi"],
        Context = new ConnectionContext { LastConnect = 42, LastErrorText = "none" }
    };

    [Fact]
    public void SafeDtoCommandRoundTripsOverThePipe()
    {
        var sent = NewOvpnConnection().ToSafeDTO();

        var bytes = DataCommandFactory.CreateSendCommand(CommandTypes.CMD_CONNECT, PayloadTypes.CONNECTION_DTO, sent);
        var header = DataCommandFactory.DeserializeBaseCommand(bytes);
        var received = DataCommandFactory.CreateReceiveCommand<ConnectionSafeDTO>(bytes);

        Assert.Equal(CommandTypes.CMD_CONNECT, header.Command);
        Assert.Equal(PayloadTypes.CONNECTION_DTO, received.PayloadType);
        var dto = received.DataObject;
        Assert.Equal("c1", dto.Id);
        Assert.Equal(bool.TrueString, dto.IsSystemConnection);
        Assert.Equal("päss wörd", dto.UserPass.ConvertToUnsecureString());
        Assert.Equal(["HomeWifi"], dto.ExcludedSSIDs);

        var connection = dto.ToConnection();
        Assert.True(connection.IsSystemConnection);
        Assert.Equal("private", connection.PrivateKey.ConvertToUnsecureString());
        Assert.Equal(42, connection.Context.LastConnect);
        Assert.Equal("vpn.example.test", Assert.IsType<OVPNConfig>(connection.Config).RemoteServers[0].Name);
    }

    [Fact]
    public void StoredDtoRoundTrips()
    {
        var connection = NewOvpnConnection().ToDTO().ToConnection();

        Assert.Equal("alice", connection.UserName.ConvertToUnsecureString());
        Assert.True(connection.HasUserPass);
        Assert.Equal("none", connection.Context.LastErrorText);
        Assert.Equal("AES-256-GCM", Assert.IsType<OVPNConfig>(connection.Config).Cipher);
    }

    [Fact]
    public void ExportedOvpnConfigHoldsInlineKeysButNoCredentials()
    {
        var connection = NewOvpnConnection();
        var config = (OVPNConfig)connection.Config!;
        config.Ca = config.Cert = config.Key = "[inline]";
        byte[]? bytes = null;

        connection.ToSafeDTO().GetSslVpnExportBytes(ref bytes);
        var text = System.Text.Encoding.UTF8.GetString(bytes!);

        Assert.Contains("<key>\nprivate\n</key>", text);
        Assert.DoesNotContain("alice", text);

        var unmanaged = new Solvelia.SSLVPN.Workaround.UnmanagedConfig();
        connection.GetUnmanagedConfig(ref unmanaged);
        var libraryConfig = System.Runtime.InteropServices.Marshal.PtrToStringUTF8(unmanaged.ConfigPtr);
        System.Runtime.InteropServices.Marshal.FreeHGlobal(unmanaged.ConfigPtr);
        Assert.Contains("<auth-user-pass>\nalice\npäss wörd\n</auth-user-pass>", libraryConfig);
    }

    [Fact]
    public void InformationDtoCarriesServersButNoSecrets()
    {
        var information = NewOvpnConnection().ToInformationDTO();

        Assert.Contains("IsSystemConnection", information.GetFlags());
        var json = Newtonsoft.Json.JsonConvert.SerializeObject(information);
        Assert.DoesNotContain("private", json);
        Assert.Equal("1194", information.ToConnection().Config!.RemoteServers[0].Port);
    }
}

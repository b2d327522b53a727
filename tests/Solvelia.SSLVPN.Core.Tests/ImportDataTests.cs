using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Core.Local;
using Solvelia.SSLVPN.Core.Validation;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Logging.DbContexts;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Logging.Services;
using Solvelia.SSLVPN.Logging.Stores;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Core.Tests;

/// <summary>
/// ImportData with the Validator and the client logger as CoreFactory registers them, the log on
/// a temporary SQLite file.
/// </summary>
public sealed class ImportDataTests : IDisposable
{
    private const string WgKey = "yAnz5TF+lXXJte14tji3zlMNq+hd2rYUIgJBgB3fBmk=";

    private readonly string _dir = Directory.CreateTempSubdirectory("import-").FullName;
    private readonly ServiceProvider _provider;
    private readonly ImportData _importData;

    public ImportDataTests()
    {
        string db = Path.Combine(_dir, "log.db");
        var services = new ServiceCollection().AddLogging();
        services.AddTransient<ILoggingDbContextFactory>(_ => new TempDbContextFactory(db));
        services.AddSingleton<IWriteQueueService, WriteQueueService>();
        services.AddSingleton<IDbDataService>(DbDataServiceFactory.CreateClient);
        services.AddSingleton<IClientLogger>(ClientLoggerFactory.Create);
        services.AddSingleton<ILogsStore, LogsStore>();
        _provider = services.BuildServiceProvider();
        _provider.GetRequiredService<IDbDataService>().CreateDatabaseAsync().GetAwaiter().GetResult();

        var logger = _provider.GetRequiredService<IClientLogger>();
        _importData = new ImportData(logger, new Validator(logger));
    }

    private string Write(string name, string text)
    {
        string path = Path.Combine(_dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    private static string CertificatePem()
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=test", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var certificate = request.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1));
        return certificate.ExportCertificatePem();
    }

    private string WriteOvpnWithSeparateFiles(string caText)
    {
        Write("ca.crt", caText);
        Write("client.crt", CertificatePem());
        using (var rsa = RSA.Create(2048))
        {
            Write("client.key", rsa.ExportPkcs8PrivateKeyPem());
        }
        Write("ta.key", "-----BEGIN OpenVPN Static key V1-----\n0011\n-----END OpenVPN Static key V1-----\n");
        return Write("office.ovpn",
            "client\ndev tun\nproto udp\nremote 127.0.0.1 1194 udp\ncipher AES-256-GCM\nauth SHA256\n" +
            "ca ca.crt\ncert client.crt\nkey client.key\ntls-crypt ta.key\n");
    }

    [Fact]
    public void OvpnWithSeparateFilesIsImportedInline()
    {
        string ca = CertificatePem();
        string path = WriteOvpnWithSeparateFiles(ca);

        var dto = _importData.FromOvpn(path, "office", false);

        Assert.NotEmpty(dto.Id);
        Assert.Equal(ImportTypeEnum.Ovpn, Enum.Parse<ImportTypeEnum>(dto.ImportType));
        Assert.Equal(ca, dto.RootCa);
        Assert.Equal(File.ReadAllText(Path.Combine(_dir, "client.key")), dto.PrivateKey);
        Assert.StartsWith("-----BEGIN OpenVPN Static key V1-----", dto.TlsCryptKey);
        var config = JsonConvert.DeserializeObject<OVPNConfig>(dto.Config)!;
        Assert.Equal("[inline]", config.Ca);
        Assert.Equal("127.0.0.1", Assert.Single(config.RemoteServers).Name);
    }

    [Fact]
    public void OvpnWithACaInASubfolderAndATlsAuthDirectionIsImported()
    {
        string ca = CertificatePem();
        string text = File.ReadAllText(WriteOvpnWithSeparateFiles(ca));
        Directory.CreateDirectory(Path.Combine(_dir, "keys"));
        Write(Path.Combine("keys", "ca.crt"), ca);
        string path = Write("office.ovpn", text.Replace("ca ca.crt", "ca keys/ca.crt").Replace("tls-crypt ta.key", "tls-auth ta.key 1"));

        var dto = _importData.FromOvpn(path, "office", false);

        Assert.Equal(ca, dto.RootCa);
        Assert.StartsWith("-----BEGIN OpenVPN Static key V1-----", dto.TlsAuthKey);
    }

    [Fact]
    public void OvpnWhoseCaIsNoCertificateIsNotImported()
    {
        string path = WriteOvpnWithSeparateFiles("not a certificate");

        var dto = _importData.FromOvpn(path, "office", false);

        Assert.Empty(dto.Id);
    }

    [Fact]
    public void WireguardConfIsImportedWithItsKeys()
    {
        string path = Write("home.conf",
            $"[Interface]\nPrivateKey = {WgKey}\nAddress = 10.8.0.2/32\n[Peer]\nPublicKey = {WgKey}\nAllowedIPs = 10.8.0.0/24\nEndpoint = 127.0.0.1:51820\n");

        var dto = _importData.FromWireguard(path, "home", true);

        Assert.NotNull(dto);
        Assert.Equal(ImportTypeEnum.Wireguard, Enum.Parse<ImportTypeEnum>(dto.ImportType));
        Assert.Equal(WgKey, dto.PrivateKey);
        Assert.Equal(bool.TrueString, dto.IsSystemConnection);
        Assert.Contains("10.8.0.2/32", dto.Config);
    }

    public void Dispose()
    {
        _provider.Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(_dir, true);
    }

    private sealed class TempDbContextFactory(string path) : ILoggingDbContextFactory
    {
        public ILoggingDbContext CreateDbContext() =>
            new LoggingDbContext(new DbContextOptionsBuilder().UseSqlite($"Data Source={path}").Options);
    }
}

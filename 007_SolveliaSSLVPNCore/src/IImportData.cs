using System.Security;
using Solvelia.SSLVPN.DTOs;

namespace Solvelia.SSLVPN.Core;

/// <summary>
/// Reads OpenVPN and WireGuard files and certificate files into connection records.
/// </summary>
public interface IImportData
{
    public SecureString GetCertificateRootCA(string path);
    public SecureString GetCertificatePrivateKey(string path);
    public SecureString GetCertificatePublicKey(string path);
    public SecureString GetTlsKey(string path);
    public ConnectionDTO FromOvpn(string path, string name, bool isSystemConnection);
    public ConnectionDTO? FromWireguard(string path, string name, bool isSystemConnection);
}

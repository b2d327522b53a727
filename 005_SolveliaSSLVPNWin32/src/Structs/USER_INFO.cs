namespace Solvelia.SSLVPN.Win32.Structs;

/// <summary>
/// An account's SID string and domain, with the buffer sizes LookupAccountName reports.
/// </summary>
public struct USER_INFO
{
    public uint SidLength;

    public uint DomainNameLength;

    public string DomainName;

    public string Sid;
}

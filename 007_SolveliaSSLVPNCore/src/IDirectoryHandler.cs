namespace Solvelia.SSLVPN.Core;

/// <summary>
/// Creates the client's directories.
/// </summary>
public interface IDirectoryHandler
{
    public void Initialize();
}

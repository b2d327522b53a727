using Solvelia.SSLVPN.Win32.Structs;

namespace Solvelia.SSLVPN.Win32.DPI;

public interface IDPIService
{
    /// <summary>
    /// Throws KernelException when the process awareness cannot be set.
    /// </summary>
    void SetProcessDpiAwarenessContext();
}

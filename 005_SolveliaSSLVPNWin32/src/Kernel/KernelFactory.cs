namespace Solvelia.SSLVPN.Win32.Kernel;

public sealed class KernelFactory
{
    /// <summary>
    /// Each call returns a new instance.
    /// </summary>
    public static IKernel Create()
    {
        return new Kernel();
    }
}

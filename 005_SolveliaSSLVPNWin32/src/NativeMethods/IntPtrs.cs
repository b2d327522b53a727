using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.NativeMethods;

/// <summary>
/// Collects pointers and handles for release all at once on Dispose; the list is cleared afterwards
/// so a repeat call frees nothing twice.
/// </summary>
internal class IntPtrs : IDisposable
{
    private readonly List<IntPtr> _ptrList = [];
    private readonly List<IntPtr> _handleList = [];

    public IntPtr AllocHGlobal(int size)
    {
        var ptr = Marshal.AllocHGlobal(size);
        _ptrList.Add(ptr);
        return ptr;
    }

    /// <summary>
    /// The block is sized from T and tracked, so it lives until Dispose.
    /// </summary>
    public IntPtr StructToPtr<T>(T structure)
    where T : struct
    {
        var ptr = AllocHGlobal(Marshal.SizeOf<T>());
        Marshal.StructureToPtr(structure, ptr, false);
        return ptr;
    }

    public IntPtr StringToHGlobalUni(string str)
    {
        var ptr = Marshal.StringToHGlobalUni(str);
        _ptrList.Add(ptr);
        return ptr;
    }

    public void AddToList(ref IntPtr intPtr)
    {
        _ptrList.Add(intPtr);
    }

    /// <summary>
    /// For kernel handles such as tokens, processes and threads, which are closed, not freed.
    /// </summary>
    public void AddHandleToList(ref IntPtr handle)
    {
        _handleList.Add(handle);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        foreach (var ptr in _ptrList)
        {
            Marshal.FreeHGlobal(ptr);
        }

        _ptrList.Clear();

        foreach (var handle in _handleList)
        {
            KernelMethods.CloseHandle(handle);
        }

        _handleList.Clear();
    }
}

using System;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Win32.Enums;
using Solvelia.SSLVPN.Win32.Exceptions;

namespace Solvelia.SSLVPN.Win32.DPI;

using NativeMethods;

internal class DPIService : IDPIService
{
    /// <inheritdoc />
    public void SetProcessDpiAwarenessContext()
    {
        // The enum value is cast to a pointer because the API takes the awareness context as a
        // handle-sized value.
        if (!User32Methods.SetProcessDpiAwarenessContext((IntPtr) DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2))
        {
            // Fails when awareness was already set for this process, so call it once before
            // creating windows.
            throw new KernelException(Marshal.GetLastWin32Error(), nameof(SetProcessDpiAwarenessContext), "Failed to set dpi awareness.");
        }
    }
}

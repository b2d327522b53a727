/*
 * Reports the machine's native processor architecture. It calls kernel32's IsWow64Process2 on the
 * current process and casts the native machine code to MachineType; a failed call throws
 * Win32Exception carrying the last error.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.CustomBootstrapper.NativeMethods {

    public static class KernelMethods {

        public enum MachineType : ushort {
            Unknown     = 0x0000,
            X86         = 0x014c,
            X64         = 0x8664,
            Arm64       = 0xAA64,
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool IsWow64Process2 (IntPtr processHandle, out ushort processMachine, out ushort nativeMachine);

        public static MachineType GetNativeArchitecture () {
            if (!IsWow64Process2 (Process.GetCurrentProcess().Handle, out _, out var nativeMachine)) {
                throw new Win32Exception (Marshal.GetLastWin32Error());
            }

            // The cast does not validate: a code outside the four members becomes an unnamed
            // MachineType value, not Unknown.
            var machineType = (MachineType) nativeMachine;

            return machineType;
        }
    }
}

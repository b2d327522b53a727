/*
 * Creates a named kernel mutex in the Global namespace, visible across sessions, with a security
 * descriptor built from an SDDL string, and reports whether this call created it;
 * ReleaseAndCloseMutex releases and closes the handle.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Helper
{
    public static class MutexHelper
    {
        private const uint MUTEX_ALL_ACCESS = 0x1F0001;
        private const uint ERROR_ALREADY_EXISTS = 183;

        [StructLayout(LayoutKind.Sequential)]
        private struct SECURITY_ATTRIBUTES
        {
            public int nLength;
            public IntPtr lpSecurityDescriptor;
            [MarshalAs(UnmanagedType.Bool)]
            public bool bInheritHandle;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateMutex(
            ref SECURITY_ATTRIBUTES lpMutexAttributes,
            bool bInitialOwner,
            string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ReleaseMutex(IntPtr hMutex);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool ConvertStringSecurityDescriptorToSecurityDescriptor(
            string StringSecurityDescriptor,
            uint StringSDRevision,
            out IntPtr SecurityDescriptor,
            out uint SecurityDescriptorSize);

        private const uint SDDL_REVISION_1 = 1;

        public static bool CreateGlobalMutexWithFullAccess(string guid, out IntPtr mutexHandle)
        {
            string mutexName = @"Global\" + guid;

            // SDDL for a DACL with one allow entry granting generic-all access to Everyone, so
            // processes under other accounts can open the mutex.
            const string sddl = "D:(A;;GA;;;WD)";
            if (!ConvertStringSecurityDescriptorToSecurityDescriptor(
                    sddl,
                    SDDL_REVISION_1,
                    out var sd,
                    out _))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(),
                    "Could not convert SDDL.");
            }

            SECURITY_ATTRIBUTES sa = new SECURITY_ATTRIBUTES
            {
                nLength = Marshal.SizeOf<SECURITY_ATTRIBUTES>(),
                lpSecurityDescriptor = sd,
                bInheritHandle = false
            };

            // Asks for initial ownership; when the named mutex already exists the handle still
            // opens, the ownership request is ignored and the last error is ERROR_ALREADY_EXISTS.
            mutexHandle = CreateMutex(ref sa, true, mutexName);
            // Read immediately, before any other call can overwrite the last error.
            int lastError = Marshal.GetLastWin32Error();

            Marshal.FreeHGlobal(sd);

            if (mutexHandle == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error(), "CreateMutex failed.");

            // True means this call created the mutex; false means it existed already, though the
            // handle is still returned and must be closed.
            return lastError != ERROR_ALREADY_EXISTS;
        }

        public static void ReleaseAndCloseMutex(IntPtr mutexHandle)
        {
            // A zero handle is ignored.
            if (mutexHandle != IntPtr.Zero)
            {
                ReleaseMutex(mutexHandle);
                CloseHandle(mutexHandle);
            }
        }
    }
}

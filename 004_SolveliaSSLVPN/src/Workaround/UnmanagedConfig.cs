using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Workaround
{
    /// <summary>
    /// Holds a native HGlobal copy of the config, which is zeroed before it is freed.
    /// </summary>
    public class UnmanagedConfig
    {
        public IntPtr ConfigPtr { get; set; } = IntPtr.Zero;
        public int Length { get; set; }

        // Methode zum Freigeben und Nullsetzen des unmanaged memory
        public void FreeAndZeroMemory()
        {
            // Length must be the allocated size, or zeroing runs past or short of the block.
            if (ConfigPtr != IntPtr.Zero)
            {
                RtlZeroMemory(ConfigPtr, Length);
                Marshal.FreeHGlobal(ConfigPtr);
                // Reset after freeing, so calling again has no effect.
                ConfigPtr = IntPtr.Zero;
            }
        }

        // Methode, um den unmanaged Speicherinhalt zu lesen (nur im DEBUG-Modus)
        [System.Diagnostics.Conditional("DEBUG")]
        public void PrintDebugInfo()
        {
            // Reads the block only while it is still allocated.
            if (ConfigPtr != IntPtr.Zero && Length > 0)
            {
                byte[] bytes = new byte[Length];
                Marshal.Copy(ConfigPtr, bytes, 0, Length);
                var str = System.Text.Encoding.UTF8.GetString(bytes);
            }
        }

        // RtlZeroMemory-Funktion, die verfügbar sein muss
        [DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory")]
        private static extern void RtlZeroMemory(IntPtr dest, int size);
    }
}

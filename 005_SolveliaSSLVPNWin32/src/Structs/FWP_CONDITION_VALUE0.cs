using System.Runtime.InteropServices;
using Solvelia.SSLVPN.Win32.Enums;

namespace Solvelia.SSLVPN.Win32.Structs;

[StructLayout(LayoutKind.Sequential)]
public struct FWP_CONDITION_VALUE0
{
    public FWP_DATA_TYPE type;

    public FWP_VALUE_UNION unionContext;
}

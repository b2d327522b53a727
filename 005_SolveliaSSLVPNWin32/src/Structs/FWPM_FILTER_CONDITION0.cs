using System.Runtime.InteropServices;
using Solvelia.SSLVPN.Win32.Enums;

namespace Solvelia.SSLVPN.Win32.Structs;

[StructLayout(LayoutKind.Sequential)]
public struct FWPM_FILTER_CONDITION0
{
    public Guid fieldKey;

    public FWP_MATCH_TYPE matchType;

    public FWP_CONDITION_VALUE0 conditionValue;
}

namespace Solvelia.SSLVPN.Win32.Enums;

/// <summary>
/// An action number combined with the FWP_ACTION_FLAG_TERMINATING (0x1000), NON_TERMINATING
/// (0x2000) and CALLOUT (0x4000) flags.
/// </summary>
public enum FWP_ACTION_TYPE : uint
{
    FWP_ACTION_BLOCK = 0x1 | 0x1000,

    FWP_ACTION_PERMIT = 0x2 | 0x1000,

    FWP_ACTION_CALLOUT_TERMINATING = 0x3 | 0x4000 | 0x1000,

    FWP_ACTION_CALLOUT_INSPECTION = 0x4 | 0x4000 | 0x2000,

    FWP_ACTION_CALLOUT_UNKNOWN = 0x5 | 0x4000,

    FWP_ACTION_CONTINUE = 0x6 | 0x2000,

    FWP_ACTION_NONE = 0x7,

    FWP_ACTION_NONE_NO_MATCH = 0x8
}

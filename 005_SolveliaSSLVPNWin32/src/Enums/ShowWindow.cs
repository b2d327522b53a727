namespace Solvelia.SSLVPN.Win32.Enums;

/// <summary>
/// The nCmdShow values of ShowWindow (SW_*).
/// </summary>
public enum ShowWindow
{
    HIDE = 0,

    SHOWNORMAL = 1,

    SHOWMINIMIZED = 2,

    SHOWMAXIMIZED = 3,

    SHOWNOACTIVATE = 4,

    SHOW = 5,

    MINIMIZE = 6,

    SHOWMINNOACTIVE = 7,

    SHOWNA = 8,

    RESTORE = 9,

    SHOWDEFAULT = 10,

    FORCEMINIMIZE = 11
}

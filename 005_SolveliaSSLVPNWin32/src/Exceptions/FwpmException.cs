namespace Solvelia.SSLVPN.Win32.Exceptions;

/// <summary>
/// Message shows the code in hex, e.g. code 5 gives "0x5".
/// </summary>
internal class FwpmException(uint code, string method, string message) : Exception($"{method} failed with error code 0x{code:X}! Message: {message}");

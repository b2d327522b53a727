namespace Solvelia.SSLVPN.Win32.Exceptions;

/// <summary>
/// Same message format as KernelException.
/// </summary>
internal class WSCException(int code, string method, string message) : Exception($"{method} failed with error code 0x{code:X}! Message: {message}");

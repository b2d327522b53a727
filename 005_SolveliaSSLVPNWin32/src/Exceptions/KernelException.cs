namespace Solvelia.SSLVPN.Win32.Exceptions;

/// <summary>
/// Message shows the code in hex, e.g. code 5 gives "0x5"; negative codes show their
/// two's-complement form.
/// </summary>
internal class KernelException(int code, string method, string message) : Exception($"{method} failed with error code 0x{code:X}! Message: {message}");

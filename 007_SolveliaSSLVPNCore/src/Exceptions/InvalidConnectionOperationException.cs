/*
 * Windows-only exception carrying an ErrorCode and an optional message, empty by default;
 * ConnectionConnectExtension passes the connection limit as that message.
 */
using System;
using System.Runtime.Versioning;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Core.Exceptions;

[SupportedOSPlatform("Windows")]
public class InvalidConnectionOperationException : Exception
{
    public ErrorCode ErrorCode { get; }
    public InvalidConnectionOperationException(ErrorCode errorCodeEnum, string message = "")
        : base(message)
    {
        ErrorCode = errorCodeEnum;
    }
}

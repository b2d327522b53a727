/*
 * General exception that carries only an ErrorCode, set once at construction.
 */
using System;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Core.Exceptions;

public class OperationException : Exception
{
    public ErrorCode ErrorCode { get; }
    public OperationException(ErrorCode errorCode)
    {
        ErrorCode = errorCode;
    }
}

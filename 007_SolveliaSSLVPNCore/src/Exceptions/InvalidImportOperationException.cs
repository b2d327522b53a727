/*
 * Exception for import failures that carries only an ErrorCode, fixed at construction.
 */
using System;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Core.Exceptions;

public class InvalidImportOperationException : Exception
{
    public ErrorCode ErrorCode { get; }
    public InvalidImportOperationException(ErrorCode errorCodeEnum)
    {
        ErrorCode = errorCodeEnum;
    }
}

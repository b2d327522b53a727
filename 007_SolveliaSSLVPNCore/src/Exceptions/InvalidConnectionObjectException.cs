/*
 * Exception carrying an ErrorCode whose enum name, via ToString, also becomes the exception
 * message.
 */
using System;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Core.Exceptions;

public class InvalidConnectionObjectException : Exception
{

    public ErrorCode ErrorCode { get; }
    public InvalidConnectionObjectException(ErrorCode errorCodeEnum)
        : base(errorCodeEnum.ToString())
    {
        ErrorCode = errorCodeEnum;
    }
}

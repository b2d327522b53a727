/*
 * Internal exception raised with an ErrorCode and a fixed message saying the app settings were
 * null after protection or deserialization.
 */
using System;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Core.Exceptions;

internal class InvalidSettingsObjectException : Exception
{
    public ErrorCode ErrorCode { get; }

    public InvalidSettingsObjectException(ErrorCode errorCode)
       : base("App settings where null, either protection failed or could not be deserialized.")
    {
        ErrorCode = errorCode;
    }
}

/*
 * Exception carrying an error code and the id and name of the connection an export concerned;
 * unlike the other two properties, ConnectionId also has a public setter.
 */
using System;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Core.Exceptions;

public class InvalidExportOperationException : Exception
{
    public string ConnectionId { get; set; }
    public ErrorCode ErrorCode { get; }
    public string ConnectionName { get; }


    public InvalidExportOperationException(ErrorCode errorCode, string connectionId, string connectionName)
    {
        ErrorCode = errorCode;
        ConnectionId = connectionId;
        ConnectionName =connectionName;
    }
}

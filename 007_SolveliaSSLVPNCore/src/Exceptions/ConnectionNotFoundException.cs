/*
 * Exception that carries an error code together with the id and name of the connection it
 * concerns, all fixed at construction and read-only.
 */
using System;


namespace Solvelia.SSLVPN.Core.Exceptions;

public class ConnectionNotFoundException : Exception
{
    public Enumerations.ErrorCode ErrorCode { get; }
    public string ConnectionId { get; }
    public string ConnectionName { get; }
    public ConnectionNotFoundException(Enumerations.ErrorCode errorCode, string connectionId, string connectionName)
    {
        ErrorCode = errorCode;
        ConnectionId = connectionId;
        ConnectionName = connectionName;
    }
}

/*
 * Windows-only helpers that check a connection list for a given name and tell whether a connection
 * counts as active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Core.Extensions;

[SupportedOSPlatform("Windows")]
public static class ConnectionCheckExtension
{
    public static bool CheckConnectionName<TObject>(this IEnumerable<TObject> connections, string name)
        where TObject : BaseConnection
    {
        // The name comparison is ordinal and case-sensitive; a null sequence makes Any throw
        // ArgumentNullException, which yields false.
        try
        {
            return connections.Any(connection => connection.Name.Equals(name));
        }
        catch (ArgumentNullException)
        {
            return false;
        }
    }
    public static bool HasActiveStatus<TObject>(this TObject connection) where TObject : BaseConnection
    {
        // Connecting counts as active as well as Connected.
        return connection.Status is Enumerations.Connection.ConnectionStatus.Connected or Enumerations.Connection.ConnectionStatus.Connecting;
    }
}

/*
 * Extension predicates on ConnectionObject that decide which prompt a connect attempt needs, based
 * on import type and credential flags. A store check also throws once too many connections are in
 * progress.
 */
using System.Runtime.Versioning;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Core.Extensions
{
    public static class ConnectionConnectExtension
    {
        public static bool ShouldShowCredentialDialog(this ConnectionObject obj)
        {
            var hasInlineConfig = obj.Connection.ImportType == ImportTypeEnum.Ovpn;
            // True only for an OVPN import that asks for auth-user-pass but has no auth-user-pass
            // file and no stored user name.
            return obj.Connection.HasAuthUserPass && !obj.Connection.HasAuthUserPassFile && !obj.Connection.HasUserName &&
                hasInlineConfig;
        }

        public static bool ShouldShowPinCreateModal(this ConnectionObject obj)
        {
            return obj.Connection.ImportType == ImportTypeEnum.Wireguard &&
                    obj.Connection.ForcePin &&
                    !obj.HasPin;
        }
        public static bool HasWireguardPIN(this ConnectionObject obj)
        {
            return obj.Connection.ImportType == ImportTypeEnum.Wireguard
                    && obj.HasPin;
        }
        public static void CheckConnectionsLimitReached(this IConnectionStore store, bool allowMultiConnect)
        {
            // With multi-connect, five or more connections in progress throws; without it, one is
            // enough. For example, a count of 1 with false throws with message "1", a count of 4
            // with true passes, and a count of 5 throws "5".
            if (store.ConnectionsInProgressCount > 4 || (store.ConnectionsInProgressCount >= 1 &&
                !allowMultiConnect))
            {
                var limit = !allowMultiConnect ? 1 : 5;
                throw new InvalidConnectionOperationException(ErrorCode.CONNHANDLER_LIMIT_REACHED, limit.ToString());
            }
        }

        public static bool HasUndefinedUserCredentials(this ConnectionObject obj)
        {
            return obj.HasUndefinedCredentialState && !obj.Connection.IsSystemConnection;
        }
    }
}

using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.DTOs
{
    /// <summary>
    /// A connection's state and servers without any secret: what the GUI reports about its user
    /// connections and what the service reports to the cloud.
    /// </summary>
    public class ConnectionInformationDTO
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public ImportTypeEnum ImportType { get; set; }
        public ConnectionStatus Status { get; set; }

        /// <summary>
        /// Unix seconds.
        /// </summary>
        public long LastConnect { get; set; }

        /// <summary>
        /// Unix seconds.
        /// </summary>
        public long LastStatusChange { get; set; }
        public string LastErrorText { get; set; } = string.Empty;
        public bool IsSystemConnection { get; set; }
        public bool IsCloudControlled { get; set; }
        public bool IsDeactivated { get; set; }
        public bool IsFavorite { get; set; }
        public bool ConnectOnStartup { get; set; }
        public bool AutoReconnect { get; set; }
        public bool PreLogon { get; set; }
        public List<RemoteServer> RemoteServers { get; set; } = [];

        /// <summary>
        /// The names of the options that are switched on, e.g. "IsSystemConnection".
        /// </summary>
        public IEnumerable<string> GetFlags()
        {
            var flags = new List<string>();
            if (IsSystemConnection) flags.Add(nameof(IsSystemConnection));
            if (IsCloudControlled) flags.Add(nameof(IsCloudControlled));
            if (IsDeactivated) flags.Add(nameof(IsDeactivated));
            if (IsFavorite) flags.Add(nameof(IsFavorite));
            if (ConnectOnStartup) flags.Add(nameof(ConnectOnStartup));
            if (AutoReconnect) flags.Add(nameof(AutoReconnect));
            if (PreLogon) flags.Add(nameof(PreLogon));
            return flags;
        }

        /// <summary>
        /// A connection with this state and a config that holds only the servers, enough to
        /// diagnose it.
        /// </summary>
        public Connection ToConnection()
        {
            return new Connection
            {
                Id = Id,
                Name = Name,
                ImportType = ImportType,
                Status = Status,
                Config = new BaseConfig { ImportType = ImportType, RemoteServers = RemoteServers },
                IsSystemConnection = IsSystemConnection,
                IsCloudControlled = IsCloudControlled,
                IsDeactivated = IsDeactivated,
                IsFavorite = IsFavorite,
                ConnectOnStartup = ConnectOnStartup,
                AutoReconnect = AutoReconnect,
                PreLogon = PreLogon,
                Context = new ConnectionContext
                {
                    LastConnect = LastConnect,
                    LastStatusChange = LastStatusChange,
                    LastErrorText = LastErrorText
                }
            };
        }
    }
}

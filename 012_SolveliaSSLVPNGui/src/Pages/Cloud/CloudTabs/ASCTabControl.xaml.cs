/*
 * Backs a tab that lists cloud-controlled connections. The view model filters the connection store
 * for connections flagged IsCloudControlled and turns each one into a flat display row. A row
 * holds the name, the public key converted through SecureStringConverter, and an address, and the
 * rows are filled once during construction. No store events are handled here, so the list reflects
 * the store as it was when the view model was created.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Gui.Pages.Cloud.CloudTabs
{
    public partial class ASCTabControl : UserControl
    {
        public ASCTabControl()
        {
            InitializeComponent();
        }
    }

    public class ASCTabControlVm : VmBase
    {
        private readonly IConnectionStore _connectionsStore;
        private readonly ObservableCollection<DisplayObject> _ascConfigs = new ObservableCollection<DisplayObject>();

        public ObservableCollection<DisplayObject> ASCConfigs => _ascConfigs;

        public ASCTabControlVm(IConnectionStore connectionsStore)
        {
            _connectionsStore = connectionsStore;

            Initialize();
        }

        /// <summary>
        /// Any exception while filling is swallowed, and rows added before the failure stay in the
        /// list. Calling this again appends the matching connections a second time, because nothing
        /// is cleared first.
        /// </summary>
        public void Initialize()
        {
            try
            {
                InitalizeConnections();
            }
            catch(Exception)
            {

            }
        }

        private void InitalizeConnections()
        {
            foreach(var c in _connectionsStore.Connections.Where(connectionObject => connectionObject.Connection.IsCloudControlled))
            {
                _ascConfigs.Add(new DisplayObject()
                {
                    Name = c.Connection.Name,
                    PublikKey = SecureStringConverter.ConvertToUnsecureString(c.Connection.PublicKey),
                    IpAddress = GetAddresses(c.Connection)
                });
            }
        }

        static string GetAddresses(Connection connection)
        {
            // Only WireGuard configs supply an address here; any other config type, or no config,
            // yields an empty string.
            if(connection.Config is not WireguardConfig wireguardConfig)
                return string.Empty;

            return wireguardConfig.Address;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public class DisplayObject
        {
            public string Name { get; set; } = string.Empty; 
            public string PublikKey { get; set; } = string.Empty; 
            public string IpAddress { get; set; } = string.Empty; 

            public DisplayObject()
            {
            }
        }
    }
}

using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Structs;
using System;

namespace Solvelia.SSLVPN.EventArguments
{
    /// <summary>
	/// This is the argument handler for connection status change.
    /// </summary>
    public class VpnConnectionStatusArgs : EventArgs
    {
		/// <summary>
		/// Gets or sets the connection ID.
		/// </summary>
		public string Id { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the VPN connection information.
		/// </summary>
		public VpnInfo VpnInfo { get; set; }
		

		/// <summary>
		/// Gets or sets the connection status.
		/// </summary>
		public ConnectionStatus Status { get; set; }

		/// <summary>
		/// Gets or sets the context information received from the API.
		/// </summary>
		public ConnectionContext Context { get; set; } = new ConnectionContext();
    }
}

using System.Linq;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Win32.WLAN;

namespace Solvelia.SSLVPN.Extensions
{
	/// <summary>
	/// This class contains extensions for working with the SSID.
	/// </summary>
	public static class SSIDExtension
	{
		/// <summary>
		/// Determines whether the excluded SSIDs of a Connection instance contain the currently connected WLAN.
		/// </summary>
		/// <param name="connection">The Connection instance.</param>
		/// <returns>True if the Connection instance contains the currently connected WLAN in its excluded SSIDs; otherwise, false.</returns>
		public static bool ContainsExcludedSSID(this Connection connection)
		{
			// A null connection or empty exclusion list returns before the WLAN is queried.
			if (connection == null || !connection.ExcludedSSIDs.Any())
			{
				return false;
			}

			try
			{
				// Any WLAN error counts as not excluded. The match is exact and case-sensitive.
				var connectedSSID = WlanFactory.Create().GetConnectedWLANSSID();

				if (string.IsNullOrEmpty(connectedSSID))
				{
					return false;
				}

				return connection.ExcludedSSIDs.Contains(connectedSSID);
			}
			catch
			{
				return false;
			}
		}
	}
}

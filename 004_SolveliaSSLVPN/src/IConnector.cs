/*
 * Contract for a VPN connection driver, which is set up with Initialize, started with Connect and
 * stopped with Close. It reports connecting, connected, disconnected and failed states through
 * events that carry the connector and its Connection. An OTP challenge is answered through
 * SetOTPValue.
 */
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Structs;
using System;
using System.Text;

namespace Solvelia.SSLVPN
{
    public interface IConnector : IDisposable
    {

        event Action<IConnector, Connection> ConnectionConnectedEvent;
        event Action<IConnector, Connection> ConnectionConnectingEvent;
        event Action<IConnector, Connection> ConnectionDisconnectedEvent;
        event Action<IConnector, Connection> ConnectionFailedEvent;
        event Action<Connection> OTPChallange;
        event Action<string, Connection> ExternalWebAuthenticationEvent;

        void SetOTPValue(string otp);

        Connection Connection { get; }
        VpnInfo VpnInfo { get; }

        string LibPath { get; }
        bool ManualOverride { get; }

        StringBuilder LastErrorMessage { get; }

        void Connect();
        void Close();
        bool Initialize();
    }

}

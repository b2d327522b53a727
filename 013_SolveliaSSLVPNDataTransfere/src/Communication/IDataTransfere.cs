/*
 * Name, link state, start, stop and start-failure event shared by every pipe endpoint.
 */
using System;

namespace Solvelia.SSLVPN.DataTransfere.Communication;

public interface IDataTransfere
{
    string PipeName { get; }
    bool IsConnected { get; }

    event Action StartFailed;

    void Start();
    void Stop();
}

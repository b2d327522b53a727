namespace Solvelia.SSLVPN.Worker.Handler;

/// <summary>
/// Event ids the pipe handlers write to the Windows event log, next to the 13001-13003 of
/// ServiceLogEvents.
/// </summary>
internal enum EventLogIds
{
    PipeMessageReceived = 13010,
    ProfileMessageReceived = 13011,
    RestartPipe = 13012,
    VerifyConnecting = 13013,
}

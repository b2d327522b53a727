using System.Runtime.Versioning;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;

/// <summary>
/// The JSON shape of the service's legacy pipe command: the enrollment token goes out in
/// DataObject.Data, and the service's EnrollmentArgs come back there.
/// </summary>
[SupportedOSPlatform("windows")]
public class PipeCommand
{
    public CommandTypes Command { get; set; }
    public PayloadTypes Payloadtype { get; set; }
    public long Timestamp { get; set; }
    public Payload<object> DataObject { get; set; }

    public PipeCommand(CommandTypes command, PayloadTypes payloadtype, object data)
    {
        Command = command;
        Payloadtype = payloadtype;
        Timestamp = DateTimeOffset.Now.ToUnixTimeSeconds();
        DataObject = new Payload<object>(data);
    }

    public class Payload<TData>
    {
        public TData Data { get; set; }

        public Payload(TData data)
        {
            Data = data;
        }
    }
}

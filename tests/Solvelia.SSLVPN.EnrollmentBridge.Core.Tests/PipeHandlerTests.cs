using System.Reflection;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Enumerations;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Handler;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Pipe;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.EventArguments;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;
using ServicePipeCommand = Solvelia.SSLVPN.Commands.PipeCommand;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Tests;

/// <summary>
/// The enrollment pipe to the service: the frame the bridge writes and the answer it reads.
/// </summary>
public class PipeHandlerTests
{
    private const string Token = "eyJhbGciOiJSUzI1NiJ9.eyJzdWIiOiJ0In0.c2ln";

    [Fact]
    public void TheSentFrameCarriesTheTokenWhereTheServiceReadsIt()
    {
        var stream = new MemoryStream();
        new PipeHandler(new AsyncPipeClient()).ConvertCommand(Token).Serialize(new BinaryWriter(stream));
        stream.Position = 0;

        // Read as the service's EnrollmentPipeHandler reads it: frame, then DataObject.Data.
        var frame = DataTranfereCommand.Deserialize(new BinaryReader(stream));
        var pipeCommand = ReceiveHandler.Handle<ServicePipeCommand>(frame.Data!)!;

        Assert.Equal(DataTypes.JsonData, frame.DataTypes);
        Assert.Equal(Token, pipeCommand.DataObject.Data.ToString());
    }

    [Fact]
    public void TheServicesAnswerIsReadBackAsItsStatusAndErrorCode()
    {
        // Non-zero values, so an answer that is not read cannot pass as the defaults.
        var answer = new PipeCommand(CommandTypes.PipeCommand, PayloadTypes.Bytes,
            new EnrollmentArgs(EnrollmentEnum.FAILED, ErrorCodeEnum.ENROLLMENT_FAILED));
        var frame = new DataTranfereCommand { DataTypes = DataTypes.JsonData, Data = SendHandler.Handle(answer) };

        var read = (EnrollmentArgs)typeof(PipeHandler)
            .GetMethod("ConvertFromDataTransferCommand", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(new PipeHandler(new AsyncPipeClient()), new object[] { frame })!;

        Assert.Equal(EnrollmentEnum.FAILED, read.Status);
        Assert.Equal(ErrorCodeEnum.ENROLLMENT_FAILED, read.ErrorCode);
    }
}

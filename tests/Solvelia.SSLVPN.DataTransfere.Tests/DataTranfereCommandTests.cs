using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Enumerations;

namespace Solvelia.SSLVPN.DataTransfere.Tests;

public class DataTranfereCommandTests
{
    private static DataTranfereCommand RoundTrip(DataTranfereCommand command)
    {
        using var stream = new MemoryStream();
        command.Serialize(new BinaryWriter(stream));
        stream.Position = 0;
        return DataTranfereCommand.Deserialize(new BinaryReader(stream));
    }

    [Fact]
    public void AFrameComesBackWithItsTypeAndBytesAndTheSentDataIsWiped()
    {
        byte[] data = [1, 2, 3, 250];
        var command = new DataTranfereCommand { DataTypes = DataTypes.JsonData, Data = data };

        var received = RoundTrip(command);

        Assert.Equal(DataTypes.JsonData, received.DataTypes);
        Assert.Equal(new byte[] { 1, 2, 3, 250 }, received.Data);
        Assert.All(data, b => Assert.Equal(0, b));
    }

    [Fact]
    public void AFrameWithoutDataComesBackWithoutData()
    {
        var received = RoundTrip(new DataTranfereCommand { DataTypes = DataTypes.RawData });

        Assert.Equal(DataTypes.RawData, received.DataTypes);
        Assert.Null(received.Data);
    }
}

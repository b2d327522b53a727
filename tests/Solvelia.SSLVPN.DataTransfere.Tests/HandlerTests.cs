using System.Net;
using System.Security;
using System.Text;
using Solvelia.SSLVPN.DataTransfere.Utilities;

namespace Solvelia.SSLVPN.DataTransfere.Tests;

public class HandlerTests
{
    public class Credentials
    {
        public string? User { get; set; }
        public SecureString? Password { get; set; }
    }

    [Fact]
    public void APayloadWithASecureStringRoundTripsAndTheReceivedBytesAreWiped()
    {
        var sent = new Credentials { User = "alice", Password = new NetworkCredential("", "s3cret!").SecurePassword };

        byte[] data = SendHandler.Handle(sent);
        var received = ReceiveHandler.Handle<Credentials>(data);

        Assert.NotNull(received);
        Assert.Equal("alice", received.User);
        Assert.Equal("s3cret!", new NetworkCredential("", received.Password).Password);
        Assert.All(data, b => Assert.Equal(0, b));
    }

    [Fact]
    public void APayloadWithoutItsSecureStringRoundTrips()
    {
        var received = ReceiveHandler.Handle<Credentials>(SendHandler.Handle(new Credentials { User = "alice" }));

        Assert.NotNull(received);
        Assert.Equal("alice", received.User);
        Assert.Null(received.Password);
    }

    public class Broken
    {
        public string User { get; set; } = "alice";
        public string Password => throw new InvalidOperationException("unreadable");
    }

    [Fact]
    public void APayloadThatFailsHalfwayIsSentAsNoBytes()
    {
        Assert.Empty(SendHandler.Handle(new Broken()));
    }

    [Fact]
    public void NullIsSentAsNoBytes()
    {
        Assert.Empty(SendHandler.Handle(null!));
    }

    [Fact]
    public void BytesThatAreNotJsonGiveDefault()
    {
        Assert.Null(ReceiveHandler.Handle<Credentials>(Encoding.UTF8.GetBytes("not json {")));
    }
}

using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Core.Extensions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Core.Tests;

public class ConnectionStoreTests
{
    private static Connection New(string name) => new() { Id = name, Name = name };

    private static string[] Names(ConnectionStore store) => store.Connections.Select(c => c.Connection!.Name).ToArray();

    [Fact]
    public async Task KeepsNameOrderBehindConnectedOnesAndMovesTheSelection()
    {
        var store = new ConnectionStore();
        await store.AddConnectionAsync(New("c"));
        await store.AddConnectionAsync(New("a"));
        await store.AddConnectionAsync(New("d"));
        Assert.Equal(["a", "c", "d"], Names(store));
        Assert.Equal("c", store.SelectedConnection.Id);

        store.ConnectAttemt("d");
        await store.AddConnectionAsync(New("b"));
        Assert.Equal(["d", "a", "b", "c"], Names(store));

        await store.RemoveConnectionAsync("c");
        Assert.Equal("d", store.SelectedConnection.Id);

        // A reload orders by name alone, and later additions follow that order.
        await store.IntializeConnectionsAsync([New("a"), New("b"), New("d")]);
        await store.AddConnectionAsync(New("c"));
        Assert.Equal(["a", "b", "c", "d"], Names(store));
    }

    [Theory]
    [InlineData(false, 1, true)]
    [InlineData(false, 0, false)]
    [InlineData(true, 4, false)]
    [InlineData(true, 5, true)]
    public async Task LimitsConnectionsInProgress(bool allowMultiConnect, int active, bool reached)
    {
        var store = new ConnectionStore();
        for (int i = 0; i < 6; i++)
        {
            var connection = New($"vpn{i}");
            connection.Status = i < active ? ConnectionStatus.Connected : ConnectionStatus.Disconnected;
            await store.AddConnectionAsync(connection);
        }

        var error = Record.Exception(() => store.CheckConnectionsLimitReached(allowMultiConnect));

        Assert.Equal(reached, error is InvalidConnectionOperationException);
    }
}

using System.Reflection;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Commands.Home;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommanContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Tests;

// HomePageState needs WPF's dispatcher: the modal gets none, the command reports to the test.
// The handler (the pipe to the service) and the navigators only record their calls.
public class SaveConnectionNameCommandTests
{
    public class Calls : DispatchProxy, INavigator
    {
        public List<string> Names { get; } = [];

        public void Navigate() => Names.Add("Navigate");

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            Names.Add(method!.Name);
            return Task.CompletedTask;
        }
    }

    private static async Task<(Exception? Error, string[] Names, List<string> Calls)> Rename(string newName)
    {
        var store = new ConnectionStore();
        await store.AddConnectionAsync(new Connection { Id = "1", Name = "office" });
        await store.AddConnectionAsync(new Connection { Id = "2", Name = "home" });
        var handler = DispatchProxy.Create<IConnectionHandler, Calls>();
        var calls = (Calls)(object)handler;
        Exception? error = null;
        var vm = new RenameConnectionModalVm(new HomePageModalStateContextWrapper(null!, calls),
            store.Connections.Single(c => c.Connection.Id == "1"),
            (modal, _) => new SaveConnectionNameCommand(new(store, handler), calls, modal, e => error = e),
            () => null!);

        vm.UserNameInput = newName;
        vm.SubmitCommand.Execute(null);

        return (error, store.Connections.Select(c => c.Connection.Name).ToArray(), calls.Names);
    }

    [Fact]
    public async Task SavesAGoodNameAndClosesTheModal()
    {
        var (error, names, calls) = await Rename("office 2");

        Assert.Null(error);
        Assert.Equal(["home", "office 2"], names);
        Assert.Equal(["UpdateConnectionAsync", "Navigate"], calls);
    }

    [Theory]
    [InlineData("büro")]
    [InlineData("COM1")]
    [InlineData("home")]
    public async Task RefusesTheNameAndKeepsTheOldOne(string newName)
    {
        var (error, names, calls) = await Rename(newName);

        // The refusal text lookup needs WPF (FileNotFoundException here): only the refusal is checked.
        Assert.NotNull(error);
        Assert.Equal(["home", "office"], names);
        Assert.Empty(calls);
    }
}

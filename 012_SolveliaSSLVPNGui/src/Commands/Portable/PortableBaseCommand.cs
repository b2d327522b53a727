/*
 * Base for asynchronous commands that load saved settings and connections into the GUI stores. It
 * keeps the stores and handlers passed to its constructor, and subclasses call its two helpers to
 * fill them.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Logging;
using Solvelia.SSLVPN.Gui.Stores;
using System;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Gui.Commands.Portable;

internal abstract class PortableBaseCommand : BaseCommandAsync
{
    private readonly IConnectionStore _connectionsStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly IAppSettingsHandler _appSettingsHandler;
    private readonly ApplicationStore _applicationStore;

    protected PortableBaseCommand(IConnectionStore connectionStore,
                                  IConnectionHandler connectionHandler,
                                  IAppSettingsHandler appSettingsHandler,
                                  ApplicationStore applicationStore,
                                  Action<Exception> executingException) : base(executingException)
    {
        _connectionsStore = connectionStore;
        _connectionHandler = connectionHandler;
        _appSettingsHandler = appSettingsHandler;
        _applicationStore = applicationStore;
    }

    protected async Task InitializeSavedSettingsAsync()
    {
        // Initialize runs first, so Settings is only read after it returns and is then handed to
        // the application store.
        _appSettingsHandler.Initialize();
        await _applicationStore.InitializeSettingsAsync(_appSettingsHandler.Settings);
    }

    protected async Task InitializeConnectionsAsync()
    {
        // Connections come from the handler and are copied into the store. The store is flagged as
        // initialized before the loaded event fires, so event listeners already see Initialized as
        // true.
        var savedConnections = await _connectionHandler.InitializeConnectionsAsync();
        await _connectionsStore.IntializeConnectionsAsync(savedConnections);
        _connectionsStore.Initialized = true;
        await _connectionsStore.InvokeSystemConnectionsLoadedEvent();
    }
}

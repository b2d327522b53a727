/*
 * Builds the connection context wrapper for guided commands by pairing the registered connection
 * store with the connection handler. A missing registration makes GetRequiredService throw at
 * creation time.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.GuidedCommandContextWrappers;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapperFactories;

internal class GuidedCommandContextWrapperFactory
{
    public static GuidedCommandConnecionContextWrapper CreateGuidedCommandConnecionContextWrapper(IServiceProvider serviceProvider)
    {
        return new GuidedCommandConnecionContextWrapper(
            serviceProvider.GetRequiredService<IConnectionStore>(),
            serviceProvider.GetRequiredService<IConnectionHandler>()
        );
    }
}

namespace Solvelia.SSLVPN.RegistryProviders;

using Microsoft.Win32;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Extensions;
using System.Runtime.Versioning;

/// <summary>
/// Provides methods to create instances of <see cref="IClientRegistryProvider"/> and <see cref="IServiceRegistryProvider"/>
/// with predefined registry keys and actions.
/// </summary>
[SupportedOSPlatform("Windows")]
public sealed class RegistryProviderFactory
{
    /// <summary>
    /// Creates an instance of <see cref="IClientRegistryProvider"/> configured with predefined registry key settings
    /// and actions to get and set values in the registry for user stored connection.
    /// </summary>
    /// <returns>A configured <see cref="IClientRegistryProvider"/> instance.</returns>
    public static IClientRegistryProvider CreateClientRegistryProvider()
    {
        // CurrentUser keeps each user's stored connections separate, so one user's settings never
        // appear for another account on the same machine.
        var registryHive = RegistryHive.CurrentUser;
        // Registry64 is fixed so a 32-bit process reads and writes the same keys as a 64-bit one
        // instead of being redirected to the WOW6432Node view.
        var registryView = RegistryView.Registry64;

        // The set and get actions only forward to the ConnectionDTO extensions; the provider
        // decides which key and value names are passed in.
        void ClientSetAction(ConnectionDTO connectionDTO, RegistryKey key, string[] strings) =>
            connectionDTO.SetObjectRegistryValues(key, strings);

        void ClientGetAction(ConnectionDTO connectionDTO, RegistryKey key, string[] strings) =>
            connectionDTO.GetObjectRegistryValues(key, strings);

        return new ClientRegistryProvider(
            registryHive,
            registryView,
            ClientSetAction,
            ClientGetAction
        );
    }

    /// <summary>
    /// Creates an instance of <see cref="IServiceRegistryProvider"/> configured with predefined registry key settings
    /// and actions to get and set values in the registry.
    /// </summary>
    /// <returns>A configured <see cref="IServiceRegistryProvider"/> instance.</returns>
    public static IServiceRegistryProvider CreateServiceRegistryProvider()
    {
        // LocalMachine holds machine-wide settings; writing here needs administrative rights,
        // unlike the per-user provider.
        var registryHive = RegistryHive.LocalMachine;
        var registryView = RegistryView.Registry64;

        // Same actions as the client provider, so both hives store a connection in the same value
        // layout.
        void ServiceSetAction(ConnectionDTO connectionDTO, RegistryKey key, string[] strings) =>
            connectionDTO.SetObjectRegistryValues(key, strings);

        void ServiceGetAction(ConnectionDTO connectionDTO, RegistryKey key, string[] strings) =>
            connectionDTO.GetObjectRegistryValues(key, strings);

        return new ServiceRegistryProvider(
            registryHive,
            registryView,
            ServiceSetAction,
            ServiceGetAction
        );
    }
}

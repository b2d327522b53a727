/*
 * Static builders that assemble the Editor and Guided context wrappers from an IServiceProvider.
 * State objects come from GetRequiredService, which throws if the type is not registered. Command,
 * navigator and collection values come from the command, navigator, modal and collection
 * factories, and each one that takes a provider is handed the same one.
 */
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.EditorContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.GuidedContextWrappers;
using Solvelia.SSLVPN.Gui.States;
using System;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;

internal static class EditorContextWrapperFactory
{
    /// <summary>
    /// Pairs the provider's EditorPageState with the caller's connectionObject, which is passed
    /// through unchecked, so a null argument reaches the wrapper as null.
    /// </summary>
    public static EditorStateContextWrapper CreateEditorStateContextWrapper(IServiceProvider serviceProvider, ConnectionObject connectionObject)
    {
        return new EditorStateContextWrapper(serviceProvider.GetRequiredService<EditorPageState>(), connectionObject);
    }

    public static EditorNavigationContextWrapper CreateEditorNavigationContextWrapper(IServiceProvider serviceProvider)
    {
        // Both command values are built here, once, when the wrapper is created, and are not
        // rebuilt each time a consumer reads the fields.
        return new EditorNavigationContextWrapper(EditorCommandFactory.CreateNavigateImportNewCertificatesControlCommand(serviceProvider), EditorCommandFactory.CreateNavigateKeyPairControlControlCommand(serviceProvider));
    }
}

internal static class GuidedContextWrapperFactory
{
    public static GuidedStateContextWrapper CreateGuidedStateContextWrapper(IServiceProvider serviceProvider)
    {
        // Resolves the two Guided state objects and builds the error-modal navigator typed to
        // GuidedPageVm and GuidedPageState; an unregistered state type makes this call throw
        // before any wrapper exists.
        return new GuidedStateContextWrapper(serviceProvider.GetRequiredService<GuidedPageState>(), serviceProvider.GetRequiredService<GuidedStepsControlState>(), NavigatorFactory.CreateOpenErrorModalNavigator<Pages.Guided.GuidedPageVm, GuidedPageState>(serviceProvider));
    }

    public static GuidedRemoteHostsContextWrapper CreateGuidedRemoteHostsContextWrapper(IServiceProvider serviceProvider)
    {
        // The lambda captures serviceProvider, so item view models are not made here but later,
        // one per call, for whatever server and collection type the consumer passes in.
        return new GuidedRemoteHostsContextWrapper((remoteServer, collectionType) =>
        {
            return ModalControlVmFactory.CreateGuidedServerAddressItemControlVm(serviceProvider, remoteServer, collectionType);
        }, GuidedCommandFactory.CreateGeneralStepNavigateCommand(serviceProvider), GuidedCommandFactory.CreateAddServerItemCommand(serviceProvider));
    }

    /// <summary>
    /// Needs no provider because both name collections come straight from CollectionFactory.
    /// </summary>
    public static GuidedPropertyCollectionContextWrapper CreateGuidedPropertyCollectionContextWrapper()
    {
        return new GuidedPropertyCollectionContextWrapper(CollectionFactory.CratePropertyNameToIgnore(), CollectionFactory.CraetePropertyCertificateNames());
    }
}

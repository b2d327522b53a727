/*
 * Parameter bundles for the Guided flow's view models: step commands, the name collections, the
 * remote-host item builder with its commands, and the page and step states with an error-modal
 * navigator. Each class only stores its constructor arguments in public, writable fields.
 * GuidedContextWrapperFactory fills three of these four; GuidedCommandContextWrapper is not
 * created by that factory.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Guided;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Models;
using System;
using System.Collections.Generic;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.GuidedContextWrappers;

internal class GuidedCommandContextWrapper
{
    public CreateCommand<VmBase> NextCommand;
    public CreateCommand BackCommand;

    public GuidedCommandContextWrapper(CreateCommand<VmBase> nextCommmand, CreateCommand backCommand)
    {
        NextCommand = nextCommmand;
        BackCommand = backCommand;
    }
}

internal class GuidedPropertyCollectionContextWrapper
{
    /// <summary>
    /// Both sequences keep the references passed in, so a lazily produced sequence runs again each
    /// time a consumer enumerates it.
    /// </summary>
    public IEnumerable<string> NamesToIgnore;
    public IEnumerable<string> CertificateNames;

    public GuidedPropertyCollectionContextWrapper(IEnumerable<string> namesToIgnore, IEnumerable<string> certificateNames)
    {
        NamesToIgnore = namesToIgnore;
        CertificateNames = certificateNames;
    }
}

internal class GuidedRemoteHostsContextWrapper
{
    /// <summary>
    /// Called once per server item with the server and the collection it belongs to, and returns
    /// that item's view model; the factory supplies a lambda over its service provider.
    /// </summary>
    public Func<RemoteServer, ServerCollectionTypes, GuidedServerCollectionItemControlVm> CreateGuidedServerCollectionItemControlVm;
    public CreateCommand GeneralStepNavigateCommand;
    /// <summary>
    /// Takes the collection type, so the same value can serve whichever server collection a host is
    /// being added to.
    /// </summary>
    public CreateCommand<ServerCollectionTypes> CreateAddRemoteHostCommand;

    public GuidedRemoteHostsContextWrapper(Func<RemoteServer, ServerCollectionTypes, GuidedServerCollectionItemControlVm> createGuidedServerCollectionItemControlVm, CreateCommand generalStepNavigateCommand, CreateCommand<ServerCollectionTypes> createAddRemoteHostCommand)
    {
        CreateGuidedServerCollectionItemControlVm = createGuidedServerCollectionItemControlVm;
        GeneralStepNavigateCommand = generalStepNavigateCommand;
        CreateAddRemoteHostCommand = createAddRemoteHostCommand;
    }
}

internal class GuidedStateContextWrapper
{
    public GuidedPageState GuidedPageState;
    public GuidedStepsControlState GuidedStepsControlState;
    /// <summary>
    /// Navigator for opening the error modal, built by the factory with GuidedPageVm and
    /// GuidedPageState as type arguments.
    /// </summary>
    public INavigator OpenErrorModalNavigator;

    public GuidedStateContextWrapper(GuidedPageState guidedPageState, GuidedStepsControlState guidedStepsControlState, INavigator openErrorModalNavigator)
    {
        GuidedPageState = guidedPageState;
        GuidedStepsControlState = guidedStepsControlState;
        OpenErrorModalNavigator = openErrorModalNavigator;
    }
}

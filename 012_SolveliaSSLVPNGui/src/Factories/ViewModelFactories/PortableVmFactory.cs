/*
 * Builds the view models for the portable first-start flow, each backed by the
 * PortableFirstStartPageState resolved from the container. The page gets a navigator for its
 * steps, starting with FirstStartControlVm. The step controls receive skip, next or
 * create-password commands. The password step also gets an error-modal navigator for that same
 * state.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Pages.Portable;
using Solvelia.SSLVPN.Gui.Pages.Portable.Steps;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

internal static class PortableVmFactory
{
    public static FirstStartPageVm CreateFirstStartPageVm(IServiceProvider serviceProvider)
    {
        return new FirstStartPageVm(
            serviceProvider.GetRequiredService<PortableFirstStartPageState>(),
            NavigatorFactory.CreatePortableFirstStartStepsNavigator<FirstStartControlVm>(serviceProvider)
        );
    }

    public static FirstStartControlVm CreateFirstStartControlVm(IServiceProvider serviceProvider)
    {
        return new FirstStartControlVm(
            PortableCommandFactory.CreateFirstStartPageSkipCommand(serviceProvider),
            PortableCommandFactory.CreateFirstStartPageNextCommand(serviceProvider)
        );
    }

    public static CreatePasswordControlVm CreateCreatePasswordControlVm(IServiceProvider serviceProvider)
    {
        // Both the skip and create commands come from PortableCommandFactory, and the error
        // navigator targets this control type and the shared first-start state.
        return new CreatePasswordControlVm(
            serviceProvider.GetRequiredService<PortableFirstStartPageState>(),
            NavigatorFactory.CreateOpenErrorModalNavigator<CreatePasswordControlVm, PortableFirstStartPageState>(serviceProvider),
            PortableCommandFactory.CreateFirstStartPageSkipCommand(serviceProvider),
            PortableCommandFactory.CreatePortableCreatePasswordCommand(serviceProvider)
        );
    }
}

using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Commands.Guided;

/// <summary>
/// Moves the guided wizard from the given step to the next one.
/// </summary>
internal class GuidedStepsNextCommand<TViewModel> : BaseCommandAsync where TViewModel : VmBase
{
    private readonly GuidedStepsControlState _guidedStepsControlState;
    private readonly TViewModel _viewModel;
    private readonly INavigator _nextStepNavigator;

    public GuidedStepsNextCommand(GuidedStepsControlState guidedStepsControlState, TViewModel viewModel, INavigator nextStepNavigator, Action<Exception> exception)
        : base(exception)
    {
        _guidedStepsControlState = guidedStepsControlState;
        _viewModel = viewModel;
        _nextStepNavigator = nextStepNavigator;
    }

    protected override Task ExecuteAsync(object? parameter)
    {
        _nextStepNavigator.Navigate();
        return Task.CompletedTask;
    }
}

using Solvelia.SSLVPN.Gui.Navigators;

namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Runs the given parameter navigator with the parameter fixed when the command was built.
/// </summary>
internal class ParamaterNavigateCommand<TParameter> : BaseCommand
{
    private readonly TParameter _parameter;
    private readonly IParameterNavigator<TParameter> _navigator;

    public ParamaterNavigateCommand(TParameter parameter, IParameterNavigator<TParameter> navigator)
    {
        _parameter = parameter;
        _navigator = navigator;
    }

    public override void Execute(object? parameter)
    {
        _navigator.Navigate(_parameter);
    }
}

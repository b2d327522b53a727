namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Runs the view model's file dialog callback; the dialog and what is done with the chosen path
/// belong to the view model.
/// </summary>
internal class OpenFileDialogCommand : BaseCommandAsync
{
    private readonly Action<object> _openFileDialog;

    public OpenFileDialogCommand(Action<object> openFileDialog, Action<Exception> exception)
        : base(exception)
    {
        _openFileDialog = openFileDialog;
    }

    protected override Task ExecuteAsync(object? parameter)
    {
        _openFileDialog(parameter!);
        return Task.CompletedTask;
    }
}

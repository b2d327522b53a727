using System.ComponentModel;
using System.Runtime.CompilerServices;
using Solvelia.SSLVPN.Core.ComandLine.Commands;

namespace Solvelia.SSLVPN.Gui.Pages;

/// <summary>
/// Base for every view model: property change, dispose when navigation replaces it, activation
/// when a modal queue shows it, and the open state of its context menu.
/// </summary>
public class VmBase : INotifyPropertyChanged, IDisposable
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// True when the client runs elevated; the same check the command line uses.
    /// </summary>
    public static bool IsAdmin => CliCommandBase.IsAdmin;

    private bool _contextMenuIsOpen;
    public bool ContextMenuIsOpen
    {
        get => _contextMenuIsOpen;
        set
        {
            _contextMenuIsOpen = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// A queued modal holds the queue until its commands set this to true.
    /// </summary>
    public bool CanExecuteNext { get; set; }

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Called when a modal queue shows this view model.
    /// </summary>
    public virtual Task OnActivatedAsync()
    {
        return Task.CompletedTask;
    }

    public virtual void Dispose() { }
}

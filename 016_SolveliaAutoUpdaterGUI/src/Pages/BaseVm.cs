/*
 * Base for view models: raises PropertyChanged for bindings and offers an overridable Dispose that
 * does nothing here.
 */
using System.ComponentModel;

namespace Solvelia.AutoUpdater.GUI.Pages
{
  internal class BaseVm : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The default empty name tells WPF bindings that all properties changed.
    /// </summary>
    protected void OnPropertyChanged(string propName = "")
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
    }

    public virtual void Dispose() { }
  }
}

/*
 * Tracks the settings page's current tab view model, disposing the replaced one before raising
 * CurrentTabContentChanged, and passes the DNS-leak-prevention applied notification on to its
 * subscribers.
 */
using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.States
{
  public class SettingsPageState : StateBase
  {
    public event Action? CurrentTabContentChanged;
    public event Action? PreventDnsLeaksApplied;

    private VmBase? _currentTabContentVm;

    public VmBase? CurrentTabContentVm
    {
      get => _currentTabContentVm;
      set
      {
        _currentTabContentVm?.Dispose();
        _currentTabContentVm = value;
        CurrentTabContentChanged?.Invoke();
      }
    }

    public void OnPreventDnsLeaksApplied()
    {
      PreventDnsLeaksApplied?.Invoke();
    }
  }
}

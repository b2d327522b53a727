/*
 * Holds the current tab content view model, disposing the previous one on replacement and then
 * raising CurrentTabContentChanged.
 */
using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.States
{
  internal class PortableFirstStartPageState : StateBase
  {
    public event Action? CurrentTabContentChanged;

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

    /// <summary>
    /// Releases only the modal, through CloseModal.
    /// </summary>
    public void Dispose()
    {
      CloseModal(); // will dispose current Modal
    }
  }
}

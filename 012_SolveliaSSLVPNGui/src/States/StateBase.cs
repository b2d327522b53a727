/*
 * Base for page and navigator states: it holds one current modal view model together with an error
 * message, error type and custom title, and raises CurrentModalChanged whenever the modal is
 * replaced.
 */
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Pages;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Solvelia.SSLVPN.Gui.States
{
  public class StateBase
  {
    public event Action? CurrentModalChanged;
    public string ErrorMessage { get; set; } = string.Empty;
    public ErrorTypes ErrorType { get; set; } = ErrorTypes.ERROR_UNKNOWN;
    public string CustomErrorTitle { get; set; } = string.Empty;

    private VmBase? _currentModal;

    public VmBase? CurrentModal
    {
      get => _currentModal;
      set
      {
        // The outgoing modal is disposed before the new one is stored, so assigning the same
        // instance again disposes it, and assigning null simply closes the current modal.
        _currentModal?.Dispose();
        _currentModal = value;
        CurrentModalChanged?.Invoke();
      }
    }

    public ValueTask SetErrorAsync(ErrorTypes errorType, string message)
    {
      ErrorMessage = message;
      ErrorType = errorType;
      return ValueTask.CompletedTask;
    }

    public void CloseModal()
    {
      ErrorMessage = string.Empty;
      ErrorType = ErrorTypes.ERROR_UNKNOWN;
      CurrentModal = null;
    }

    // Use in DEBUG only
    [Conditional("DEBUG")]
    protected static void WriteLineCallerClassAndMemberName(object? value = null, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "")
    {
      try
      {
        var callerClass = Path.GetFileNameWithoutExtension(callerFilePath);
      }
      catch (Exception)
      {
      }
    }
  }
}

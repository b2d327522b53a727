namespace Solvelia.AutoUpdater.GUI.Pages
{
  /// <summary>
  /// The updater window as the initializers drive it, without the WPF type.
  /// </summary>
  public interface IMainWindow
  {
    void Show();
    void Close();
    void Hide();
  }
}

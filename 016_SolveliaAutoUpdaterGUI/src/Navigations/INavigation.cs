namespace Solvelia.AutoUpdater.GUI.Navigations
{
  /// <summary>
  /// A route to one page; each call shows a fresh page.
  /// </summary>
  public interface INavigation
  {
    void Navigate();
  }
}

using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Solvelia.AutoUpdater.GUI.Controls
{
  /// <summary>
  /// Cross shown on the status page for a failed run.
  /// </summary>
  public class ErrorCanvas : Canvas
  {
    public ErrorCanvas()
    {
      Width = 24;
      Height = 24;
      Children.Add(new Path { Data = Geometry.Parse("M 3,3 L 21,21 M 21,3 L 3,21"), Stroke = Brushes.Red, StrokeThickness = 3 });
    }
  }
}

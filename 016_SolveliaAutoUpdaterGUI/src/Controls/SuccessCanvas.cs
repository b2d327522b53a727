using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Solvelia.AutoUpdater.GUI.Controls
{
  /// <summary>
  /// Check mark shown on the status page for a run that did not fail.
  /// </summary>
  public class SuccessCanvas : Canvas
  {
    public SuccessCanvas()
    {
      Width = 24;
      Height = 24;
      Children.Add(new Path { Data = Geometry.Parse("M 2,12 L 9,19 L 22,5"), Stroke = Brushes.Green, StrokeThickness = 3 });
    }
  }
}

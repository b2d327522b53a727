/*
 * Code-behind for the import step's view that snaps its scroll viewer to whole item heights. The
 * first connection item reported as loaded is measured once to get that height. Each scroll change
 * then rounds the offset to the nearest item boundary. The load and unload handlers detach
 * themselves when they run.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Steps
{
    /// <summary>
    /// Interaktionslogik für MigrationImportStepControl.xaml
    /// </summary>
    public partial class MigrationImportStepControl : UserControl
    {
        private double _controlHeight = 0;

        public MigrationImportStepControl()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnUnloaded;

            ContentScroller.ScrollChanged -= OnScrollChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
        }

        private void OnConnectionsLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is not MigrationImportStepItemControl item) return;
            // Only the first measurement that gives a positive height sets the step size, and
            // later items reuse it, so every row is treated as the same height.
            if (_controlHeight <= 0)
            {
                item.Measure(new Size(MaxWidth, MaxHeight));
                _controlHeight = item.DesiredSize.Height;
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            //Only scroll if there is at least one element
            if (ContentConnectionControl.Items.Count <= 0) return;
            if (sender is ScrollViewer view) ScrollByStep(view);
        }

        /// <summary>
        /// Scroll ScrollViewer to a specific size with small steps
        /// </summary>
        /// <param name="scrollViewer">The desired ScrollViewer</param>
        private void ScrollByStep(ScrollViewer scrollViewer)
        {
            // Rounds to the nearest whole item. With 40-pixel items, an offset of 95 gives 2.375,
            // which rounds to 2, so the target offset is 80.
            double offset = Math.Round((scrollViewer.VerticalOffset / _controlHeight), 0);
            offset *= _controlHeight;
            // Targets at or beyond the end scroll to the bottom, so the last, partly visible item
            // can still be reached.
            if (offset >= scrollViewer.ScrollableHeight)
            {
                scrollViewer.ScrollToBottom();
                return;
            }

            if (offset > 0 && offset < ContentScroller.ActualHeight)
            {
                scrollViewer.ScrollToVerticalOffset(offset);
            }

            if (offset <= 0)
            {
                scrollViewer.ScrollToTop();
            }
        }
    }
}

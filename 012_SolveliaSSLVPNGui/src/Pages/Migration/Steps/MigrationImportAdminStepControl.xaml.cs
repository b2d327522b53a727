/*
 * Code-behind for the admin import step that makes the connection list scroll in whole-item steps.
 * The height of one item is measured once, when the first item control reports loaded. After that,
 * every scroll change rounds the offset to a multiple of that height. The scroll handler is
 * detached when the control unloads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Solvelia.SSLVPN.Gui.Pages.Migration.Elements;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Steps
{
    /// <summary>
    /// Interaction logic for MigrationImportAdminStepControl.xaml
    /// </summary>
    public partial class MigrationImportAdminStepControl
    {
        #region Private member

        /// <summary>
        /// Height of one item row. It stays 0 until the first item is measured and is not updated
        /// afterwards.
        /// </summary>
        private double _controlHeight;

        #endregion

        #region Constructor

        public MigrationImportAdminStepControl()
        {
            InitializeComponent();

            Unloaded += OnUnloaded;
        }

        #endregion

        #region Private methods

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnUnloaded;

            MigrationImportScroller.ScrollChanged -= OnScrollChanged;
        }

        private void OnConnectionsLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is not MigrationImportAdminStepItemControl migrationImportAdminStepItemControl)
            {
                return;
            }

            // Only the first loaded item is measured, and every row is treated as having that
            // height.
            if (_controlHeight > 0)
            {
                return;
            }

            migrationImportAdminStepItemControl.Measure(new Size(MaxWidth, MaxHeight));

            _controlHeight = migrationImportAdminStepItemControl.DesiredSize.Height;
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (ContentConnectionControl.Items.Count <= 0)
            {
                return;
            }

            if (sender is ScrollViewer scrollViewer)
            {
                ScrollByStep(scrollViewer);
            }
        }

        private void ScrollByStep(ScrollViewer scrollViewer)
        {
            // Rounds to the nearest whole item. For example, with a height of 40 and an offset of
            // 95: 95/40 = 2.375 rounds to 2, giving 80. Math.Round uses banker's rounding by
            // default, so an exact 2.5 also becomes 2.
            double newOffset = Math.Round(scrollViewer.VerticalOffset / _controlHeight, 0) * _controlHeight;

            // detect that we are reaching the end
            if (newOffset >= scrollViewer.ScrollableHeight)
            {
                scrollViewer.ScrollToBottom();

                return;
            }

            // Snaps only while the target lies within one viewport height from the top; offsets
            // further down are left where the user scrolled. A snapped offset rounds to itself, so
            // a follow-up scroll event changes nothing.
            if (newOffset > 0 && newOffset < MigrationImportScroller.ActualHeight)
            {
                scrollViewer.ScrollToVerticalOffset(newOffset);
            }

            if (newOffset <= 0)
            {
                scrollViewer.ScrollToTop();
            }
        }

        #endregion

    }
}

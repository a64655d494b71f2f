/*
 * Code-behind for the channel properties view, a WPF user control. It keeps resizable list columns
 * from shrinking below a minimum width while their header grippers are dragged. It plays a short
 * show-then-fade opacity animation on the clipboard grid when a button is clicked, and a left
 * click switches the channel name or description control into edit mode. A static helper walks the
 * visual tree to collect descendants of a given type.
 */
namespace Avail.UI.Views
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using Avail.UI.Interfaces;
	using Avail.UI.ViewModels;
	using Common.Logging;
	using System.Windows.Media.Animation;

    public partial class ChannelPropertiesView : UserControl, IView
    {
        public string DefaultDownloadLocation = KnownFolders.GetPath(KnownFolder.Downloads);

		public ChannelPropertiesView()
		{			
			this.InitializeComponent();
			this.DefaultDownloadLocation = KnownFolders.GetPath(KnownFolder.Downloads);
		}

		private static readonly ILog LOG = LogManager.GetLogger("Avail.UI");

		/// <summary>
		/// Lower bound, in device-independent units, that the gripper drag handler enforces on a
		/// column's width.
		/// </summary>
		private static readonly double MIN_WIDTH = 100;

		private static readonly double MAX_WIDTH = double.MaxValue;

        /// <summary>
        /// Yields matches lazily in depth-first pre-order: each child is tested, then its whole
        /// subtree is searched before the next sibling, so matches nested inside other matches are
        /// also returned. The parent itself is never yielded.
        /// </summary>
        public static IEnumerable<T> GetVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            var childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T t)
                {
                    yield return t;
                }

                foreach (var childOfChild in GetVisualChildren<T>(child))
                {
                    yield return childOfChild;
                }
            }
        }

        /// <summary>
        /// Runs on every drag step of a column header gripper, finding the header as the templated
        /// parent of the dragged Thumb. Example: dragging a column down to 80 sets its Width back
        /// to 100.
        /// </summary>
        private void PART_HeaderGripper_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var header = (e.OriginalSource as System.Windows.Controls.Primitives.Thumb).TemplatedParent as GridViewColumnHeader;

            if (header != null)
            {
                if (header.Column.ActualWidth < MIN_WIDTH)
                {
                    header.Column.Width = MIN_WIDTH;
                }

                if (header.Column.ActualWidth > MAX_WIDTH)
                {
                    header.Column.Width = MAX_WIDTH;
                }
            }
        }

        /// <summary>
        /// Builds a fresh 3 s storyboard on the clipboard grid's Opacity. The first animation pins
        /// opacity at 1 for 1.5 s, so the grid shows again even after an earlier fade. The second
        /// fades it from 1 to 0 between 1.5 s and 1.7 s, and with the default fill behavior the
        /// grid stays at 0 afterwards.
        /// </summary>
        private void BeginClipboardAnimation()
        {
            Storyboard storyboard = new Storyboard();
            storyboard.Duration = TimeSpan.FromSeconds(3);

            DoubleAnimation opacityAnimation = new DoubleAnimation();
            opacityAnimation.From = 1;
            opacityAnimation.To = 1;
            opacityAnimation.Duration = TimeSpan.FromSeconds(1.5);

            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 1;
            animation.To = 0;
            animation.BeginTime = TimeSpan.FromSeconds(1.5);
            animation.Duration = TimeSpan.FromSeconds(0.2);

            storyboard.Children.Add(opacityAnimation);
            storyboard.Children.Add(animation);

            Storyboard.SetTarget(opacityAnimation, this.ClipboardGrid);
            Storyboard.SetTarget(animation, this.ClipboardGrid);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));
            Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity"));

            storyboard.Begin();
        }
        #region Events

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.BeginClipboardAnimation();
        }

        private void ChannelName_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ChannelName.IsInEditMode = true;
        }

        private void ChannelDescription_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.ChannelDescription.IsInEditMode = true;
		}

		#endregion Events
	}
}

/*
 * Builds a small window that shows a snapshot of a dragged element along with a label. The main
 * constructor paints the element's inner image, or a white square if there is none, and also
 * paints the whole element. It sizes the host grid to the element and hooks Loaded. The typed
 * constructors chain to it with a label, then set IsContent or SelectedCount. The Loaded handler
 * reads those values: content gets a fixed compact layout, and anything else plays the
 * "showWindow" storyboard.
 */
namespace Avail.UI.Views.Dialogs
{
    using Avail.UI.Controls;
    using Avail.UI.Extensions;
    using Avail.UI.ViewModels;
    using System.Windows;
    using Media = System.Windows.Media;
    using System.Windows.Shapes;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Interaction logic for DragAdornerWindow.xaml
    /// </summary>
    public partial class DragAdornerWindow : DialogBase
    {
        private System.Windows.Media.Animation.Storyboard _showWindow;
        public string AdornerText { get; set; }
        /// <summary>
        /// The number of items beyond the one named in the label. A drag of 3 items gives 2, and
        /// the default single item gives 0.
        /// </summary>
        public int DisplayCount
        {
            get
            {
                return SelectedCount - 1;
            }
        }

        public int SelectedCount { get; set; } = 1;
        public bool HasImage { get; set; } = true;
        public bool IsContent { get; set; }
        /// <summary>
        /// Content items use a taller 64-unit size, and everything else uses 36.
        /// </summary>
        public double ControlHeight
        {
            get
            {
                return IsContent ? 64 : 36;
            }
        }

        public DragAdornerWindow(FrameworkElement element, string text)
        {
            InitializeComponent();
            DataContext = this;
            AdornerText = text;

            // When the element contains an Image with a source, that image is painted through a
            // VisualBrush. A VisualBrush mirrors the image's current appearance.
            var elementImage = element.FindChild<System.Windows.Controls.Image>();
            if (elementImage != null && elementImage.Source != null)
            {
                var brush =
                    new Media.VisualBrush(elementImage)
                    {
                        Stretch = Media.Stretch.Uniform,
                    };

                // Freeze resources for performance
                if (brush.CanFreeze)
                    brush.Freeze();

                innerImageControl.Content = new Rectangle
                {
                    Width = elementImage.Width,
                    Height = elementImage.Height,
                    Fill = brush
                };
            }
            else
            {
                HasImage = false;
                // This runs before any chained constructor sets IsContent, so ControlHeight here
                // is 36 and the placeholder is always 36 by 36.
                innerImageControl.Content = new Rectangle
                {
                    Width = ControlHeight,
                    Height = ControlHeight,
                    Fill = new Media.SolidColorBrush(Media.Colors.White)
                };
            }


            // Without an element the snapshot falls back to 200 by 200 with an empty brush.
            var width = element?.ActualWidth ?? 200;
            var height = element?.ActualHeight ?? 200;
            var tkBrush = element != null ? new Media.VisualBrush(element) : new Media.VisualBrush();

            frameworkElementControl.Content = new Rectangle
            {
                Width = width,
                Height = height,
                Fill = tkBrush
            };

            hostGrid.Width = width;
            hostGrid.Height = height;

            // The layout is decided in Loaded, not here, because IsContent and SelectedCount are
            // set only after this constructor returns.
            Loaded += DragAdornerWindow_Loaded;
            
        }

        public DragAdornerWindow(FrameworkElement element, ChannelViewModel channel) :
            this(element, channel.Name)
        {
        }

        public DragAdornerWindow(FrameworkElement element, ContentViewModel content) :
            this(element, content.DisplayTitle)
        {
            IsContent = true;
        }

        public DragAdornerWindow(FrameworkElement element, PaletteContentViewModel content) :
            this(element, content.Name)
        {
            IsContent = true;
        }

        public DragAdornerWindow(FrameworkElement element, RelatedContentViewModel content) :
            this(element, content.DisplayTitle)
        {
            IsContent = true;
        }

        /// <summary>
        /// The last item supplies the label. Because that item is a ContentViewModel, the call
        /// chains to the content constructor, which sets IsContent. SelectedCount then records how
        /// many items are being dragged.
        /// </summary>
        public DragAdornerWindow(FrameworkElement element, List<ContentViewModel> content) :
            this(element, content.LastOrDefault())
        {
            SelectedCount = content.Count;
        }

        public DragAdornerWindow(FrameworkElement element, List<PaletteContentViewModel> content) :
            this(element, content.LastOrDefault())
        {
            SelectedCount = content.Count;
        }

        public DragAdornerWindow(FrameworkElement element, List<RelatedContentViewModel> content) :
            this(element, content.LastOrDefault())
        {
            SelectedCount = content.Count;
        }
        private void DragAdornerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Content collapses to a fixed 80 by 80 grid, hides the element snapshot and shows the
            // text. _showWindow stays null, so no storyboard runs.
            if (IsContent)
            {
                hostGrid.Width = 80;
                hostGrid.Height = 80;
                frameworkElementControl.Opacity = 0;
                textGrid.Opacity = 1;
            }

            else
            {
                // The resource indexer returns null when the key is missing, and the null check
                // below then skips the animation.
                _showWindow = (System.Windows.Media.Animation.Storyboard)Resources["showWindow"];
            }
            

            if (_showWindow != null)
                this.BeginStoryboard(_showWindow);
        }
    }
}

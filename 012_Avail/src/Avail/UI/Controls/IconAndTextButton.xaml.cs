/*
 * Code-behind for a button that shows an icon and text. Its icon kind, text, tooltip, sizes,
 * column indexes and brushes are dependency properties that its XAML binds to, and a click runs
 * ClickCommand with ClickCommandParameter. Several properties carry defaults in their metadata: an
 * icon of 20 by 20, a button height of 32, IconColumn 0 and TextColumn 2, and preset brushes.
 * Setting one of these on an instance overrides the default for that instance only.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MaterialDesignThemes.Wpf;

namespace Avail.UI.Controls
{
    /// <summary>
    /// Interaction logic for IconAndTextButton.xaml
    /// </summary>
    public partial class IconAndTextButton : UserControl
    {
        #region Dependency Properties
        
        /// <summary>
        /// These are registered without metadata, so Icon takes the enum's default value and
        /// ButtonText, Tooltip, ClickCommand and ClickCommandParameter default to null.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(PackIconKind), typeof(IconAndTextButton));
        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(string), typeof(IconAndTextButton));
        public static readonly DependencyProperty TooltipProperty =
            DependencyProperty.Register("Tooltip", typeof(string), typeof(IconAndTextButton));
        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(IconAndTextButton));
        public static readonly DependencyProperty ClickCommandParameterProperty =
            DependencyProperty.Register("ClickCommandParameter", typeof(object), typeof(IconAndTextButton));
        /// <summary>
        /// The double metadata defaults must be written as 20.0 and 32.0 rather than 20 and 32,
        /// because a default whose type does not match the property type makes registration throw.
        /// </summary>
        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register("IconHeight", typeof(double), typeof(IconAndTextButton), new UIPropertyMetadata(20.0));
        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register("IconWidth", typeof(double), typeof(IconAndTextButton), new UIPropertyMetadata(20.0));
        public static readonly DependencyProperty ButtonHeightProperty =
            DependencyProperty.Register("ButtonHeight", typeof(double), typeof(IconAndTextButton), new UIPropertyMetadata(32.0));
        /// <summary>
        /// IconColumn defaults to 0 and TextColumn (next registration) to 2, both as int values
        /// matching the registered type.
        /// </summary>
        public static readonly DependencyProperty IconColumnProperty =
            DependencyProperty.Register("IconColumn", typeof(int), typeof(IconAndTextButton), new UIPropertyMetadata(0));
        public static readonly DependencyProperty TextColumnProperty =
            DependencyProperty.Register("TextColumn", typeof(int), typeof(IconAndTextButton), new UIPropertyMetadata(2));
        /// <summary>
        /// These three brushes are registered as object with defaults Pink, Blue and Blue, but
        /// their wrappers cast to SolidColorBrush. A value read through a wrapper must therefore be
        /// a SolidColorBrush.
        /// </summary>
        public static readonly DependencyProperty ForegroundBrushProperty =
            DependencyProperty.Register("ForegroundBrush", typeof(object), typeof(IconAndTextButton), new PropertyMetadata(Brushes.Pink));
        public static readonly DependencyProperty HoverBackgroundBrushProperty =
            DependencyProperty.Register("HoverBackgroundBrush", typeof(object), typeof(IconAndTextButton), new PropertyMetadata(Brushes.Blue));
        public static readonly DependencyProperty HoverForegroundBrushProperty =
            DependencyProperty.Register("HoverForegroundBrush", typeof(object), typeof(IconAndTextButton), new PropertyMetadata(Brushes.Blue));
        #endregion

        #region Properties
        /// <summary>
        /// The wrappers only forward to GetValue and SetValue. XAML bindings bypass them, so any
        /// logic placed in a setter would be skipped for bound values.
        /// </summary>
        public PackIconKind Icon
        {
            get { return (PackIconKind)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public string Tooltip
        {
            get { return (string)GetValue(TooltipProperty); }
            set { SetValue(TooltipProperty, value); }
        }

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        /// <summary>
        /// The parameter is read at click time in Button_Click, so a change to it takes effect on
        /// the next click.
        /// </summary>
        public object ClickCommandParameter
        {
            get { return GetValue(ClickCommandParameterProperty); }
            set { SetValue(ClickCommandParameterProperty, value); }
        }

        public double IconHeight
        {
            get { return (double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }

        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }

        public double ButtonHeight
        {
            get { return (double)GetValue(ButtonHeightProperty); }
            set { SetValue(ButtonHeightProperty, value); }
        }

        public int IconColumn
        {
            get { return (int)GetValue(IconColumnProperty); }
            set { SetValue(IconColumnProperty, value); }
        }

        public int TextColumn
        {
            get { return (int)GetValue(TextColumnProperty); }
            set { SetValue(TextColumnProperty, value); }
        }
        
        public SolidColorBrush ForegroundBrush
        {
            get { return (SolidColorBrush)GetValue(ForegroundBrushProperty); }
            set { SetValue(ForegroundBrushProperty, value); }
        }

        public SolidColorBrush HoverBackgroundBrush
        {
            get { return (SolidColorBrush)GetValue(HoverBackgroundBrushProperty); }
            set { SetValue(HoverBackgroundBrushProperty, value); }
        }

        public SolidColorBrush HoverForegroundBrush
        {
            get { return (SolidColorBrush)GetValue(HoverForegroundBrushProperty); }
            set { SetValue(HoverForegroundBrushProperty, value); }
        }
        #endregion
        public IconAndTextButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ClickCommandParameter is passed to ClickCommand through the TryExecute extension. A null
        /// parameter is passed along unchanged.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ClickCommand.TryExecute(ClickCommandParameter);
        }
    }
}

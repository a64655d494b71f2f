using System.Windows;
using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for SidePanelView.xaml
    /// </summary>
    public partial class SidePanelView : UserControl, IView
    {
        public static readonly DependencyProperty ViewModeProperty =
            DependencyProperty.Register("ViewMode", typeof(SidePanelViewMode), typeof(SidePanelView),
                new PropertyMetadata(SidePanelViewMode.Panel, OnViewModeChanged));

        public event SidePanelViewModeChangedEventHandler ViewModeChanged;

        public SidePanelView()
        {
            InitializeComponent();
        }

        public SidePanelViewMode ViewMode
        {
            get { return (SidePanelViewMode)GetValue(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }

        private static void OnViewModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (SidePanelView)d;
            view.ViewModeChanged?.Invoke(view, new SidePanelViewModelChangeEventArgs((SidePanelViewMode)e.OldValue, (SidePanelViewMode)e.NewValue));
        }
    }
}

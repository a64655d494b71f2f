/*
 * A XAML user control that also implements IView. Its explicit IView.DataContext forwards to the
 * element's own DataContext, so code that only holds an IView can still set the binding source.
 */
using AVAIL.UI.Core;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Events;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for ContentView.xaml
    /// </summary>
    public partial class ContentView : UserControl, IView
    {
        public ContentView()
        {
            InitializeComponent();
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}

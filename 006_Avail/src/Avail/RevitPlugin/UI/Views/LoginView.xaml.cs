/*
 * Login user control whose LoginCommand and ProductName are dependency properties, so XAML can
 * bind a command and a display name into it. Its IView DataContext maps straight onto the
 * control's own DataContext.
 */
using AVAIL.UI.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : UserControl, IView
    {
        public LoginView()
        {
            InitializeComponent();
        }

        public ICommand LoginCommand
        {
            get { return (ICommand)GetValue(LoginCommandProperty); }
            set { SetValue(LoginCommandProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the value is null until a binding or a caller sets it.
        /// </summary>
        public static readonly DependencyProperty LoginCommandProperty =
            DependencyProperty.Register("LoginCommand", typeof(ICommand), typeof(LoginView));


        public string ProductName
        {
            get { return (string)GetValue(ProductNameProperty); }
            set { SetValue(ProductNameProperty, value); }
        }

        public static readonly DependencyProperty ProductNameProperty =
            DependencyProperty.Register("ProductName", typeof(string), typeof(LoginView));

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}

using System.Windows;
using System.Windows.Input;
using AVAIL.UI.Core;

namespace Avail.RevitPlugin.UI.Views {
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : IView{

        /// <summary>
        /// The owner type is LoginView and no default metadata is given, so both properties start
        /// as null.
        /// </summary>
        public static readonly DependencyProperty LoginCommandProperty        = DependencyProperty.Register("LoginCommand", typeof(ICommand), typeof(LoginView));
        public static readonly DependencyProperty ProductNameProperty         = DependencyProperty.Register("ProductName", typeof(string), typeof(LoginView));

        /// <summary>
        /// Gets or sets the command to use.
        /// </summary>
        public ICommand LoginCommand {
            get => (ICommand) GetValue(LoginCommandProperty);
            set => SetValue(LoginCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the Product Name that will appear on the login window.
        /// </summary>
        public string ProductName {
            get => (string) GetValue(ProductNameProperty);
            set => SetValue(ProductNameProperty, value);
        }

        /// <summary>
        /// Explicit implementation routes IView's DataContext to the base FrameworkElement
        /// property, keeping a single data context for bindings.
        /// </summary>
        object IView.DataContext {
            get => base.DataContext;
            set => base.DataContext = value;
        }

        public LoginView() {
            InitializeComponent();
        }
    }
}

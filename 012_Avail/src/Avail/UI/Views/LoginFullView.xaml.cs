/*
 * Login view that loads its XAML layout and exposes a login browser slot for other code to fill.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Avail.UI.Interfaces;
using System.Windows.Threading;
using Avail.UI.ViewModels;
using WindowsKeyboard = System.Windows.Input.Keyboard;
using Rectangle = System.Windows.Shapes.Rectangle;
using Avail.UI.Commands;

namespace Avail.UI.Views
{
    public partial class LoginFullView : UserControl, IView
    {
        /// <summary>
        /// Nothing here assigns it, so it stays null until set from outside.
        /// </summary>
        public CefLoginBrowser Browser { get; set; }

        public LoginFullView()
        {
            InitializeComponent();
        }
    }
}

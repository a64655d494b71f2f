using System.Windows.Controls;
using System.Windows.Input;
using Priravio.UI.Interfaces;
using System.Windows.Threading;
using Priravio.Infrastructure.Messaging;
using Priravio.UI.ViewModels;
using WindowsKeyboard = System.Windows.Input.Keyboard;
using Rectangle = System.Windows.Shapes.Rectangle;
using Priravio.UI.Commands.MainCommands;
using Priravio.UI.Commands;
using Priravio.Infrastructure.Models;
using LoginNav = Priravio.LoginNavigation.LoginNav;
using Priravio.Infrastructure.Settings;
using Message = Priravio.Infrastructure.Messaging.Message;

namespace Priravio.UI.Views
{
    public partial class LoginFullView : UserControl, IView
    {
        /// <summary>
        /// Sign-in browser reference; the constructor never assigns it, so it stays null until set
        /// from outside this view.
        /// </summary>
        public CefLoginBrowser Browser { get; set; }

        /// <summary>
        /// Until content is placed in browserContainer, only the centred progress bar shows.
        /// </summary>
        public LoginFullView()
        {
            InitializeComponent();
        }
    }
}

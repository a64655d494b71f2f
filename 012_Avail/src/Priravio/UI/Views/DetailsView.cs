using Priravio.Analytics;
using Priravio.Infrastructure.Enums;
using Priravio.Infrastructure.Events;
using Priravio.Infrastructure.Messaging;
using Priravio.Infrastructure.Settings;
using Priravio.UI.Commands;
using Priravio.UI.Commands.DetailsCommands;
using Priravio.UI.Commands.MainCommands;
using Priravio.UI.Helpers;
using Priravio.UI.Helpers.AccessLogic;
using Priravio.UI.Interfaces;
using Priravio.UI.ViewModels;
using Hydrogen.Net.Core;
using Common.Logging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Priravio.Infrastructure.Constants;
using Priravio.UI.Commands.EntityTransferCommands;
using Priravio.UI.Commands.ContentCommands;
using static Priravio.UI.Commands.ContentCommands.PositionCommands;
using Message = Priravio.Infrastructure.Messaging.Message;
using PRIRAVIO.SDK;
using PRIRAVIO.Infrastructure.Models;
using Priravio.UI.EntityBrowser;

namespace Priravio.UI.Views
{
    /// <summary>
    /// Interaction logic for DetailsView.xaml
    /// </summary>
    public partial class DetailsView : UserControl, IView
    {
        #region constructors
        /// <summary>
        /// Holds only an empty DetailsMainControl; this code-behind adds no behaviour, so its
        /// content is placed from outside.
        /// </summary>
        public DetailsView()
        {
            InitializeComponent();
        }
        #endregion
    }
}

using Avail.Analytics;
using Avail.Infrastructure.Enums;
using Avail.Infrastructure.Events;
using Avail.Infrastructure.Messaging;
using Avail.Infrastructure.Settings;
using Avail.UI.Commands;
using Avail.UI.Commands.DetailsCommands;
using Avail.UI.Commands.MainCommands;
using Avail.UI.Helpers;
using Avail.UI.Helpers.AccessLogic;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using Hydrogen.Net.Core;
using Common.Logging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Avail.Infrastructure.Constants;
using Avail.UI.Commands.EntityTransferCommands;
using Avail.UI.Commands.ContentCommands;
using static Avail.UI.Commands.ContentCommands.PositionCommands;
using Message = Avail.Infrastructure.Messaging.Message;
using AVAIL.SDK;
using AVAIL.Infrastructure.Models;
using Avail.UI.EntityBrowser;

namespace Avail.UI.Views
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

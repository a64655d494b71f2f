/*
 * Shows an account or upgrade alert whose bindings read a DataContextClass holder. The
 * one-argument constructor shows a fixed warning with Flag 1 and no message. The other constructor
 * looks up a message for the authorization result's error code through the error code map service.
 * It copies the alert type into Flag and picks a title from that type. The cancel handler closes
 * the window without setting DialogResult.
 */
using AVAIL.Infrastructure.Interfaces;
using AVAIL.UI.Core.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for UpgradeAvailAlert.xaml
    /// </summary>
    public partial class UpgradeAvailAlert : DialogBase
    {
        private readonly IErrorCodeMapService mErrorCodeMapService;
        public UpgradeAvailAlert(IErrorCodeMapService errorCodeMapService)
        {
            InitializeComponent();
            this.mErrorCodeMapService = errorCodeMapService;

            // No Message is set here, so Message stays null.
            this.DataContext = new DataContextClass { Flag = 1, DialogTitle = "WARNING" };
        }
        public UpgradeAvailAlert(IErrorCodeMapService errorCodeMapService, IAuthorizationResult authResult)
        {
            InitializeComponent();
            this.mErrorCodeMapService = errorCodeMapService;
            var dataClass = new DataContextClass
            {
                Message = this.mErrorCodeMapService.LookupMessage(authResult.ErrorCode)
            };
            // Flag holds the alert type as a number, so bindings can use the alert type without
            // knowing the enum.
            dataClass.Flag = (int)authResult.AlertType;
            switch (authResult.AlertType)
            {
                case AlertTypes.CreatePersonalAccount:
                    dataClass.DialogTitle = "Create account";
                    break;
                case AlertTypes.UpgradeLiteUser:
                    dataClass.DialogTitle = "Upgrade Now";
                    break;
                case AlertTypes.ActionLimitReached:
                    dataClass.DialogTitle = "Limit Reached";
                    break;
                case AlertTypes.UpdateAvailable:
                    dataClass.DialogTitle = "Warning";
                    break;
                case AlertTypes.UpgradeOrganizationUser:
                    dataClass.DialogTitle = "Upgrade Now";
                    break;
                // Any other alert type leaves DialogTitle null.
                default: break;
            }
            this.DataContext = dataClass;
        }
        /// <summary>
        /// Because DialogResult is never set here, a ShowDialog caller gets false once this closes
        /// the window.
        /// </summary>
        private void cancel_Button(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
    /// <summary>
    /// A plain holder with no change notification. Bindings read its values once, so every value
    /// must be set before it becomes the DataContext, as both constructors do.
    /// </summary>
    public class DataContextClass
    {
        private int _display;
        private string _title;
        private string _message;
        public string DialogTitle
        {
            get { return _title; }
            set { this._title = value; }
        }
        public int Flag
        {
            get { return _display; }
            set { _display = value; }
        }
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
    }
}

/*
 * Alert dialog whose title, message and display flag come from a small holder class used as its
 * DataContext. One constructor shows a fixed warning with flag 1. The other looks up the message
 * for the authorization result's error code, copies the alert type's integer value into the flag
 * and picks a title by alert type. The cancel handler only closes the dialog.
 */
using AVAIL.Infrastructure.Interfaces;
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for UpgradeAvailAlert.xaml
    /// </summary>
    public partial class UpgradeAvailAlert : DialogBase
    {
        private IErrorCodeMapService mErrorCodeMapService;

        public UpgradeAvailAlert(IErrorCodeMapService errorCodeMapService)
        {
            InitializeComponent();

            mErrorCodeMapService = errorCodeMapService;
            DataContextClass obj = new DataContextClass() { Flag = 1 , DialogTitle = "WARNING"};
            DataContext = obj;
        }

        public UpgradeAvailAlert(IErrorCodeMapService errorCodeMapService, IAuthorizationResult authResult)
        {
            InitializeComponent();

            mErrorCodeMapService = errorCodeMapService;
            DataContextClass dataContextClass = new DataContextClass() { Message = mErrorCodeMapService.LookupMessage(authResult.ErrorCode) };
            // Flag takes the enum's underlying integer, so it follows the numbering of AlertTypes.
            dataContextClass.Flag = (int)authResult.AlertType;

            switch (authResult.AlertType)
            {
                case AlertTypes.Acount:
                    dataContextClass.DialogTitle = "Create account";
                    break;
                case AlertTypes.AllowUpgrade:
                    dataContextClass.DialogTitle = "Upgrade Now";
                    break;
                case AlertTypes.Limit:
                    dataContextClass.DialogTitle = "Limit Reached";
                    break;
                case AlertTypes.NotAllow:
                    dataContextClass.DialogTitle = "Warning";
                    break;
                case AlertTypes.UpgradeRequired:
                    dataContextClass.DialogTitle = "Upgrade Now";
                    break;
                // Any other alert type leaves DialogTitle null.
                default:   
                    break;

            }
            // Set last: the holder raises no change notification, so the bindings read it once.
            DataContext = dataContextClass;
        }

        private void cancel_Button(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }

    /// <summary>
    /// Both constructors use this holder; only the second sets Message, so the first leaves it
    /// null.
    /// </summary>
    public class DataContextClass
    {
        private int _display;
        private string _title, _message;

        public string DialogTitle { get => _title; set => _title = value; }
        public int Flag { get => _display; set => _display = value; }
        public string Message { get => _message; set => _message = value; }
    }
}

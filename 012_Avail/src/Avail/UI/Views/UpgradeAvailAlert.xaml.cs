using System.Windows;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.Views
{
    /// <summary>
    /// Tells the user that the plan does not allow what they tried; the title follows the alert
    /// type and the text is the mapped message of the error code.
    /// </summary>
    public partial class UpgradeAvailAlert : DialogBase
    {
        public UpgradeAvailAlert(IErrorCodeMapService errorCodeMapService, IAuthorizationResult authResult)
        {
            InitializeComponent();
            Message = errorCodeMapService.LookupMessage(authResult.ErrorCode);
            switch (authResult.AlertType)
            {
                case AlertTypes.CreateAnAccount:
                case AlertTypes.CreatePersonalAccount:
                    Title = "Create account";
                    break;
                case AlertTypes.UpgradeToProfessional:
                case AlertTypes.UpgradeToEnterprise:
                case AlertTypes.UpgradeLiteUser:
                case AlertTypes.UpgradeOrganizationUser:
                    Title = "Upgrade Now";
                    break;
                case AlertTypes.ActionLimitReached:
                    Title = "Limit Reached";
                    break;
                default:
                    Title = "Warning";
                    break;
            }
            DataContext = this;
        }

        public string Message { get; }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

/*
 * Kinds of alert an authorization result can carry, with None for no alert. Most ask the user to
 * create an account or upgrade; others report expiry, reached limits, permissions or an available
 * update.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public enum AlertTypes
    {
        None,
        CreateAnAccount,
        UpgradeToProfessional,
        UpgradeToEnterprise,
        PermissionTemplate,
        PlanExpired,
        DownloadContent,
        NotAuthorized,
        CreatePersonalAccount,
        UpgradeLiteUser,
        ActionLimitReached,
        UpdateAvailable,
        UpgradeOrganizationUser
    }
}

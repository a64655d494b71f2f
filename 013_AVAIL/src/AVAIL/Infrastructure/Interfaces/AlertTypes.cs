/*
 * Alert kinds an authorization result can carry; None means no alert.
 */
namespace AVAIL.Infrastructure.Interfaces;

public enum AlertTypes
{
    None,
    CreateAnAccount,
    UpgradeToProfessional,
    UpgradeToEnterprise,
    PermissionTemplate,
    PlanExpired,
    DownloadContent,
    NotAuthorized
}

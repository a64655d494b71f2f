/*
 * Lists the actions an authorization check is made for; IAuthorizationService takes one of them
 * with its arguments and returns a result. The values have no explicit numbers, so their order
 * sets each integer value.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public enum AuthorizeActivities
    {
        AccessChannel,
        AddFlags,
        ConsumeChannel,
        CreateChannel,
        DefineDownloadLocation,
        DeleteChannel,
        DownloadContent,
        EditChannel,
        EditTags,
        IndexContent,
        OpenContent,
        OpenFileLocation,
        PublishMode,
        RemoveFlags,
        ReSync,
        ShareChannel,
        UseApplication,
        LoadClaims,
        RemoveContent,
        Login,
        AccessDataChannel,
        PerformAction
    }
}

/*
 * Activities that can be checked for authorization; each is passed, with arguments, to the
 * authorization service's Authorize methods.
 */
namespace AVAIL.Infrastructure.Interfaces;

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
    RemoveContent
}

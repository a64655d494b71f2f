/*
 * Holds the error code strings, one constant per case. Each code is E followed by seven digits,
 * with E0000000 meaning no error. Being compile-time constants, the values are copied into every
 * assembly that references them when that assembly is built.
 */
namespace AVAIL.Infrastructure;

public static class AvailErrorCodes
{
    /// <summary>
    /// This is the only success code; every other constant names a failure, a refusal or a
    /// cancellation.
    /// </summary>
    public const string NoError = "E0000000";
    public const string UnexpectedErrorOccurredException = "E0000001";
    public const string AuthenticationException = "E0000002";
    public const string InvalidTokenException = "E0000003";
    public const string DatabaseNotValidException = "E0000004";
    public const string CannotAddFlag = "E0000005";
    public const string CannotDefineDownloadLocation = "E0000006";
    public const string CannotDeleteChannel = "E0000007";
    public const string CannotDownload = "E0000008";
    public const string CannotOpenContent = "E0000009";
    public const string CannotRemoveFlag = "E0000010";
    public const string CannotShareChannel = "E0000011";
    public const string CannotEditChannelDownloadLocation = "E0000012";
    public const string CannotEditChannelDescription = "E0000013";
    public const string CannotEditChannelName = "E0000014";
    public const string CannotEditChannel = "E0000015";
    public const string CannotFindFileExistsPermissions = "E0000016";
    public const string UnauthorizedException = "E0000017";
    public const string CannotIndexContentIfAnonymous = "E0000018";
    public const string CannotIndexContentThresholdExceed = "E0000019";
    public const string CannotResyncContent = "E0000020";
    public const string CannotAccessTagEditor = "E0000021";
    public const string PlanNotGoodStanding = "E0000022";
    public const string CannotConsumeContentFromChannel = "E0000023";
    public const string CannotCreateChannelIfAnonynmous = "E0000024";
    public const string CannotCreateChannelOverThreshold = "E0000025";
    public const string UnauthorizedNoAppRole = "E0000026";
    public const string UserCancelled = "E0000027";
    /// <summary>
    /// Values run without gaps from E0000000 up to this one, and no two constants share a value.
    /// </summary>
    public const string CannotCopyOrMoveContent = "E0000028";
}

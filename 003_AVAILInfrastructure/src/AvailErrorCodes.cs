/*
 * Defines the string error codes the application reports, each "E" followed by seven digits. They
 * are grouped into general service failures and failures of specific user actions.
 */
using System;

namespace AVAIL.Infrastructure
{
    /// <summary>
    /// Values run from E0000000 to E0000028, consecutive and with no repeats. Being const, each
    /// value is compiled into the assemblies that use it, so changing one requires rebuilding those
    /// assemblies.
    /// </summary>
    public static class AvailErrorCodes
    {
        /// <summary>
        /// The code for success, so callers can carry one code field whether or not something
        /// failed.
        /// </summary>
        public const string NoError = "E0000000"; //No Error

        //Exception Service
        public const string UnexpectedErrorOccurredException = "E0000001"; //Unexpected Error
        public const string AuthenticationException = "E0000002"; //Authenticaion Error
        public const string InvalidTokenException = "E0000003"; //Invalid Token
        public const string DatabaseNotValidException = "E0000004"; //Database Not Accessible

        //Actions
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
        /// <summary>
        /// Sits among the action codes even though its name reads like one of the service
        /// exceptions above.
        /// </summary>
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

        /// <summary>
        /// These continue the same numbering after the group above.
        /// </summary>
        public const string UserCancelled = "E0000027";
        public const string CannotCopyOrMoveContent = "E0000028";
    }
}

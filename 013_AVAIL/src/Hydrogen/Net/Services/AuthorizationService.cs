using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Exceptions;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;
using Hydrogen.Net.Core.Authorization;
using Hydrogen.Net.Core.Authorization.Arguments;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Decides locally whether the user may do an activity, from the credentials passed in the
    /// arguments: an anonymous user is asked to create an account, a user who is not signed in is
    /// not authorized, and an unlicensed user (no plan in good standing) is refused every gated
    /// activity. The claim activities (LoadClaims, PerformAction, AccessDataChannel) load the
    /// user's claims on the target channel from the web API into the channel.
    /// </summary>
    public class AuthorizationService : AServiceBase, IAuthorizationService
    {
        #region fields
        /// <summary>
        /// The credentials claim holding how many items one channel may hold.
        /// </summary>
        private const string CONTENT_THRESHOLD = "Content.Threshold";

        private readonly IErrorCodeMapService _errorCodeMapService;

        /// <summary>
        /// Claims per channel id, as last loaded from the web API.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, ClaimsIdentity> _channelClaims = new ConcurrentDictionary<Guid, ClaimsIdentity>();

        private CancellationTokenSource _taskFactoryCancellation;
        private TaskFactory _taskFactory;
        #endregion

        #region constructors
        public AuthorizationService(ILoginService loginService, IErrorCodeMapService errorCodeMapService)
            : base(loginService)
        {
            _errorCodeMapService = errorCodeMapService;
            ResetTaskFactory();
        }
        #endregion

        #region methods
        public IAuthorizationResult Authorize(AuthorizeActivities activity, IAuthorizationArgs args)
        {
            return AuthorizeAsync(activity, args).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs on the service's task factory, so ResetTaskFactory cancels every check still
        /// running.
        /// </summary>
        public async Task<IAuthorizationResult> AuthorizeAsync(AuthorizeActivities activity, IAuthorizationArgs args, CancellationToken ct = default)
        {
            var factory = _taskFactory;
            using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(ct, factory.CancellationToken))
            {
                return await factory.StartNew(() => AuthorizeCoreAsync(activity, args, cancellation.Token), cancellation.Token)
                    .Unwrap()
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Drops the cached channel claims, so the next claim activity loads them again.
        /// </summary>
        public override void Disconnect()
        {
            _channelClaims.Clear();
        }

        /// <summary>
        /// Cancels the checks still running and starts a new task factory for the next ones.
        /// </summary>
        public void ResetTaskFactory()
        {
            var previous = _taskFactoryCancellation;
            _taskFactoryCancellation = new CancellationTokenSource();
            _taskFactory = new TaskFactory(_taskFactoryCancellation.Token);
            previous?.Cancel();
        }

        private async Task<IAuthorizationResult> AuthorizeCoreAsync(AuthorizeActivities activity, IAuthorizationArgs args, CancellationToken ct)
        {
            switch (activity)
            {
                case AuthorizeActivities.LoadClaims:
                case AuthorizeActivities.PerformAction:
                    {
                        // PerformAction uses the claims already known for the channel; a failed
                        // load throws to the caller.
                        var loadArgs = (LoadClaimsAuthArgs)args;
                        await LoadClaimsAsync(loadArgs.Credentials, loadArgs.TargetChannel, activity == AuthorizeActivities.LoadClaims, ct).ConfigureAwait(false);
                        return AuthorizationResult.Allow();
                    }
                case AuthorizeActivities.AccessDataChannel:
                    return await AccessChannelAsync((AccessChannelAuthArgs)args, ct).ConfigureAwait(false);
                case AuthorizeActivities.CreateChannel:
                    return CheckCredentials(args?.Credentials, AvailErrorCodes.CannotCreateChannelIfAnonynmous) ?? AuthorizationResult.Allow();
                case AuthorizeActivities.IndexContent:
                    return AuthorizeIndexContent((IndexContentAuthArgs)args);
                default:
                    return CheckCredentials(args?.Credentials, AvailErrorCodes.UnauthorizedException) ?? AuthorizationResult.Allow();
            }
        }

        /// <summary>
        /// Null when the credentials pass; otherwise the refusal, checked in the order anonymous,
        /// not signed in, not licensed.
        /// </summary>
        private IAuthorizationResult CheckCredentials(ILocalCredentials credentials, string anonymousErrorCode)
        {
            if (credentials == null || credentials.IsAnonymous)
            {
                return Deny(AlertTypes.CreateAnAccount, anonymousErrorCode);
            }

            if (!credentials.IsAuthenticated)
            {
                return Deny(AlertTypes.NotAuthorized, AvailErrorCodes.AuthenticationException);
            }

            if (!credentials.IsLicensed)
            {
                return Deny(AlertTypes.PlanExpired, AvailErrorCodes.PlanNotGoodStanding);
            }

            return null;
        }

        /// <summary>
        /// Besides the credentials, the target channel must have room for the new items when the
        /// credentials carry a content threshold.
        /// </summary>
        private IAuthorizationResult AuthorizeIndexContent(IndexContentAuthArgs args)
        {
            var denied = CheckCredentials(args.Credentials, AvailErrorCodes.CannotIndexContentIfAnonymous);
            if (denied != null)
            {
                return denied;
            }

            if (args.TargetChannel != null
                && int.TryParse(args.Credentials[CONTENT_THRESHOLD], out int threshold)
                && args.TargetChannel.ContentCount + args.ContentCount > threshold)
            {
                return Deny(AlertTypes.UpgradeToProfessional, AvailErrorCodes.CannotIndexContentThresholdExceed);
            }

            return AuthorizationResult.Allow();
        }

        /// <summary>
        /// Allowed when the web API hands out the user's claims on the channel.
        /// </summary>
        private async Task<IAuthorizationResult> AccessChannelAsync(AccessChannelAuthArgs args, CancellationToken ct)
        {
            if (args.InvalidateClaims)
            {
                _channelClaims.Clear();
                args.TargetChannel.Claims = null;
            }

            try
            {
                await LoadClaimsAsync(args.Credentials, args.TargetChannel, false, ct).ConfigureAwait(false);
                return AuthorizationResult.Allow();
            }
            catch (UnauthorizedException e)
            {
                LOG.Debug($"Access to channel {args.TargetChannel.Id} refused: {e.Message}");
                return Deny(AlertTypes.NotAuthorized, AvailErrorCodes.UnauthorizedException);
            }
        }

        private async Task LoadClaimsAsync(ILocalCredentials credentials, IChannel channel, bool fromServer, CancellationToken ct)
        {
            if (fromServer || !_channelClaims.TryGetValue(channel.Id, out var identity))
            {
                var client = new AvailClient(AuthenticationService, credentials.ClaimsIdentity);
                identity = await client.Channels.GetClaimsAsync(channel, ct).ConfigureAwait(false);
                _channelClaims[channel.Id] = identity;
            }

            channel.Claims = identity?.Claims.ToList();
        }

        private IAuthorizationResult Deny(AlertTypes alertType, string errorCode)
        {
            return AuthorizationResult.Deny(alertType, errorCode, _errorCodeMapService.LookupMessage(errorCode));
        }
        #endregion
    }
}

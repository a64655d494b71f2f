using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models.Requests;
using Avail.WebAPI.SDK.Clients.Internal;
using Avail.WebAPI.SDK.Extensions;
using Hydrogen.Net.Core.Models;

namespace Avail.WebAPI.SDK.Clients
{
    /// <summary>
    /// Client for account plan data: the plan itself, groups, flag configurations, plan users,
    /// custom keys, invitations and global exclusion filters. All requests use the v1 route.
    /// </summary>
    public class PlansClient : AvailClient
    {
        /// <summary>
        /// Each instance creates its own HttpClient with no BaseAddress, so request URIs resolve
        /// against whatever the base class takes from the context.
        /// </summary>
        public PlansClient(RequestContext context) : base(new System.Net.Http.HttpClient(), context)
        {
        }

        /// <summary>
        ///     Asynchronously gets a plan for a given account
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task<IPlan> GetPlanAsync(Guid accountId, 
                                              CancellationToken ct = default(CancellationToken))
        {
            // The account id goes into the path in its default Guid string form.
            var request = new V1HttpRequest
            {
                Uri = PlansPaths.GetPlansPath(accountId.ToString())
            };
            // The response is deserialized as the concrete Plan type and returned through the
            // IPlan interface.
            return await GetAsync<Plan>(request, ct);
        }

        /// <summary>
        ///     Asynchronously save a plan
        /// </summary>
        /// <param name="plan"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task<IPlan> SavePlanAsync(IPlan plan,
                                               CancellationToken ct = default(CancellationToken))
        {
            // The plan goes in the body and the path carries no account id, so the account has to
            // come from the plan payload itself.
            var request = new V1HttpRequest
            {
                Uri     = PlansPaths.PlansPath(),
                Payload = plan
            };
            // The response is read back as a Plan, so the caller gets the server's copy of the
            // saved plan rather than the instance it passed in.
            return await PostAsync<Plan>(request, ct);
        }

        /// <summary>
        ///     Asynchronously gets groups for a given account
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task<List<SharedUser>> GetGroupsAsync(Guid accountId, 
                                                            CancellationToken ct = default(CancellationToken))
        {
            var request = new V1HttpRequest
            {
                Uri = PlansPaths.GetGroupsPath(accountId.ToString())
            };
            // Groups are returned as SharedUser entries, not as a separate group type.
            return await GetAsync<List<SharedUser>>(request, ct);
        }

        /// <summary>
        ///     Asynchronously gets flag configurations for a given account
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task<List<FlagConfiguration>> GetFlagConfigurationsAsync(Guid accountId,
                                                                CancellationToken ct = default(CancellationToken))
        {
            var request = new V1HttpRequest
            {
                Uri = PlansPaths.GetFlagConfigurationPath(accountId.ToString())
            };
            return await GetAsync<List<FlagConfiguration>>(request, ct);
        }

        /// <summary>
        /// Asynchronously search for users on the plans
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="query"></param>
        /// <param name="isGroupSearch"></param>
        /// <param name="excludeEveryone"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task<List<User>> SearchPlanUsersAsync(Guid accountId,
                                                            string query,
                                                            bool isGroupSearch = false,
                                                            bool excludeEveryone = false,
                                                            CancellationToken ct = default(CancellationToken))
        {
            // The query and both flags are passed to the path builder, which turns them into the
            // request URI.
            var request = new V1HttpRequest
            {
                Uri = PlansPaths.SearchPlanUsersPath(accountId.ToString(), query, isGroupSearch, excludeEveryone)
            };
            // With isGroupSearch and excludeEveryone left false, the request still includes those
            // flags and lets the server apply its defaults.
            return await GetAsync<List<User>>(request, ct);
        }

        /// <summary>
        /// Asynchronously get the custom (formerly user) keys on the planss
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task<List<ParameterDefinition>> GetPlanKeysAsync(Guid accountId,
                                                                       CancellationToken ct = default(CancellationToken))
        {
            var request = new V1HttpRequest
            {
                Uri = PlansPaths.GetKeysPath(accountId.ToString())
            };
            return await GetAsync<List<ParameterDefinition>>(request, ct);
        }

        /// <summary>
        /// Asynchronously add keys
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="keys"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task AddKeysAsync(Guid accountId,
                                       List<string> keys,
                                       CancellationToken ct = default(CancellationToken))
        {
            // Keys travel as a plain list of strings in the request body.
            var request = new V1HttpRequest
            {
                Uri     = PlansPaths.AddKeysPath(accountId.ToString()),
                Payload = keys
            };
            await PostAsync(request, ct);
        }

        /// <summary>
        /// Asynchronously delete keys
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="keys"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task DeleteKeysAsync(Guid accountId,
                                          List<string> keys,
                                          CancellationToken ct = default(CancellationToken))
        {
            // The key list goes in the body of a DELETE request, not in the query string.
            var request = new V1HttpRequest
            {
                Uri = PlansPaths.DeleteKeysPath(accountId.ToString()),
                Payload = keys
            };
            await DeleteAsync(request, ct);
        }

        /// <summary>
        /// Asynchronously invite these users to the plan
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="users"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task InviteMembersAsync(Guid accountId, 
                                              List<IUser> users,
                                              CancellationToken ct = default(CancellationToken))
        {
            // Invitations are posted to the channel shared-users path, not a plans path, with the
            // account id used as the path segment.
            var request = new V1HttpRequest
            {
                Uri = ChannelPaths.GetSharedUsersPath(accountId.ToString()),
                Payload = users
            };
            await PostAsync(request, ct);
        }

        /// <summary>
        /// Asynchronously get global filters
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Failure</exception>
        public async Task<List<GlobalExclusionFilter>> GetGlobalFiltersAsync(Guid accountId,
                                                                              CancellationToken ct = default(CancellationToken))
        {
            // Global exclusion filters are read per account.
            var request = new V1HttpRequest
            {
                Uri = PlansPaths.GetGlobalExclusions(accountId.ToString())
            };

            return await GetAsync<List<GlobalExclusionFilter>>(request, ct);
        }
    }
}

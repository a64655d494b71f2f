using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// The signed-in user's account (plan) over the web API: every call goes to the plan named by
    /// the current local credentials.
    /// </summary>
    public class AccountService : AServiceBase, IAccountService
    {
        #region constructors
        public AccountService(ILoginService loginService) : base(loginService)
        {
        }
        #endregion

        #region methods
        private static Guid AccountId => ApplicationContext.LocalCredentials.AccountId.GetValueOrDefault();

        public Task<IUser> GetUser(Guid availUserId, CancellationToken ct = default)
        {
            return Clients().Users.GetUser(availUserId, ct);
        }

        public async Task<IList<IParameterDefinition>> GetAllPlanKeysAsync(CancellationToken ct = default)
        {
            var keys = await Clients().Plans.GetPlanKeysAsync(AccountId, ct).ConfigureAwait(false);
            return keys.Cast<IParameterDefinition>().ToList();
        }

        public Task DeleteKeyFromPlanAsync(List<string> key, CancellationToken ct = default)
        {
            return Clients().Plans.DeleteKeysAsync(AccountId, key, ct);
        }

        public Task AddKeyToPlanAsync(List<string> key, CancellationToken ct = default)
        {
            return Clients().Plans.AddKeysAsync(AccountId, key, ct);
        }

        public async Task<List<IUser>> SearchPlanUsersAsync(string query, bool isGroupSearch = false, bool excludeEveryone = false, CancellationToken ct = default)
        {
            var users = await Clients().Plans.SearchPlanUsersAsync(AccountId, query, isGroupSearch, excludeEveryone, ct).ConfigureAwait(false);
            return users.Cast<IUser>().ToList();
        }

        public Task InviteMembersToPlanAsync(List<IUser> users, CancellationToken ct = default)
        {
            return Clients().Plans.InviteMembersAsync(AccountId, users, ct);
        }

        public Task<IPlan> GetAsync(CancellationToken ct = default)
        {
            return Clients().Plans.GetPlanAsync(AccountId, ct);
        }

        public async Task<IList<IFlagConfiguration>> GetPlanFlagConfigurationsAsync(CancellationToken ct = default)
        {
            var flags = await Clients().Plans.GetFlagConfigurationsAsync(AccountId, ct).ConfigureAwait(false);
            return flags.Cast<IFlagConfiguration>().ToList();
        }

        public async Task<IEnumerable<IGlobalExclusionFilter>> GetPlanGlobalExclusionsAsync(CancellationToken ct = default)
        {
            var filters = await Clients().Plans.GetGlobalFiltersAsync(AccountId, ct).ConfigureAwait(false);
            return filters.Cast<IGlobalExclusionFilter>().ToList();
        }
        #endregion
    }
}

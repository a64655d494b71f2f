using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Enums;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Account-level operations. Every call takes a CancellationToken that defaults to none.
    /// </summary>
    public interface IAccountService
    {
        #region User
    
        /// <summary>
        /// Asynchronously get a user and their memberships within the current account
        /// </summary>
        /// <param name="availUserId">ID of the user</param>
        /// <returns>the user</returns>
        Task<IUser> GetUser(Guid availUserId, CancellationToken ct = default);

        #endregion

        #region Account Parameters

        /// <summary>
        /// Get all parameter definitions of the account
        /// </summary>
        /// <returns>List of parameter definitions</returns>
        Task<IList<IParameterDefinition>> GetAllPlanKeysAsync(CancellationToken ct = default);

        /// <summary>
        /// Delete all parameters of the specified key
        /// </summary>
        /// <param name="key">the key to be deleted</param>
        /// <returns>A completed task</returns>
        Task DeleteKeyFromPlanAsync(List<string> key, CancellationToken ct = default);

        /// <summary>
        /// Add a new global parameter to the account
        /// </summary>
        /// <param name="key">The key to be added</param>
        /// <returns>A completed task</returns>
        Task AddKeyToPlanAsync(List<string> key, CancellationToken ct = default);

        #endregion

        /// <summary>
        /// Search for users that can be added to the account
        /// </summary>
        /// <param name="query">The query on which to filter users</param>
        /// <param name="isGroupSearch">Is this a search for groups?</param>
        /// <param name="excludeEveryone">Should we exclude the everyone user from the results?</param>
        /// <param name="ct">Cancellations</param>
        /// <returns>User list filtered by query</returns>
        Task<List<IUser>> SearchPlanUsersAsync(string query, bool isGroupSearch = false, bool excludeEveryone = false, CancellationToken ct = default);
        
        /// <summary>
        /// Add users to the account by id.
        /// </summary>
        /// <param name="users">List of user ids to add</param>
        /// <returns>A promise to make the awaiter wait until the request is done</returns>
        Task InviteMembersToPlanAsync(List<IUser> users, CancellationToken ct = default);

        /// <summary>
        /// Get account info (flag configurations, limited parameters, role) async
        /// </summary>
        /// <returns>Account async</returns>
        Task<IPlan> GetAsync(CancellationToken ct = default);

        /// <summary>
        /// These are the flag configurations defined for the current account.
        /// </summary>
        Task< IList<IFlagConfiguration>> GetPlanFlagConfigurationsAsync(CancellationToken ct = default);
        
        /// <summary>
        /// These are the exclusion filters that apply to every channel in the account.
        /// </summary>
        Task< IEnumerable<IGlobalExclusionFilter>> GetPlanGlobalExclusionsAsync(CancellationToken ct = default);
    }
}

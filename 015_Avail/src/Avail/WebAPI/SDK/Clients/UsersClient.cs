/*
 * Loads a single user by id from the V1 API. The HttpClient is made without a base address, unlike
 * the V2 clients.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients.Internal;
using Hydrogen.Net.Core.Models;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;

namespace Avail.WebAPI.SDK.Clients
{
    public class UsersClient : AvailClient
    {
        public UsersClient(RequestContext context) : base(new HttpClient(), context)
        {
        }

        /// <summary>
        ///     Gets a user from the web api
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<IUser> GetUser(Guid userId, 
                                   CancellationToken ct = default(CancellationToken))
        {
            // The Guid is turned into its default hyphenated string before the path helper
            // receives it.
            var request = new V1HttpRequest
            {
                Uri = UsersPaths.GetUser(userId.ToString())
            };
            
            // The response is read as the concrete User type and returned through the IUser
            // interface.
            return await GetAsync<User>(request, ct);
        }
    }
}

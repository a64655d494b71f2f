/*
 * Carries login requests for refreshing a token and for single sign-on.
 */
namespace Hydrogen.Net.Core.Models
{
    public class RefreshLoginDTO
    {
        /// <summary>
        /// Nullable, so a refresh request can come without a user id.
        /// </summary>
        public System.Guid? AvailUserId { get; set; }
        public string RefreshToken { get; set; }
    }

    /// <summary>
    /// Adds user, identity-provider id and refresh token to the fields inherited from
    /// ActiveDirectoryLoginDTO.
    /// </summary>
    public class SSOLoginDTO : ActiveDirectoryLoginDTO
    {
        public System.Guid AvailUserId { get; set; }
        public string IdpId { get; set; }
        public string RefreshToken { get; set; }
    }
}

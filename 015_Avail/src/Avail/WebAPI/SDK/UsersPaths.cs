/*
 * Builds the relative path for one user from the given user id.
 */
namespace Avail.WebAPI.SDK
{
    public class UsersPaths
    {
        public const string GET_USER = "users/{0}";

        public static string GetUser(string userId)
        {
            return string.Format(GET_USER, userId);
        }
    }
}

using System.Threading.Tasks;

namespace Avail.UI.Lenses
{
    /// <summary>
    /// Hands a web page hosted by the app the signed-in user's access token.
    /// </summary>
    public interface IAccessTokenProvider
    {
        Task<string> GetAccessTokenAsync();
    }
}

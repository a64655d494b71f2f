using System.Security.Principal;

namespace AVAIL.UI.Core.Helpers
{
    /// <summary>
    /// See full list, API names, and GUIDs at http://msdn.microsoft.com/en-us/library/dd378457.aspx
    /// </summary>
    public enum KnownFolder
    {
        /// <summary>
        /// Values count up from 0 in declaration order, so inserting a name shifts every value
        /// after it.
        /// </summary>
        Contacts,
        Desktop,
        Documents,
        Downloads,
        Favorites,
        Links,
        Music,
        Pictures,
        SavedGames,
        SavedSearches,
        Videos,
    }
}

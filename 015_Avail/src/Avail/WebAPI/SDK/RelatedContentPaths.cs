/*
 * Gives the paths for the category collection and for a single category selected by id.
 */
using System;

namespace Avail.WebAPI.SDK
{
    public class RelatedContentPaths
    {
        public static string RelatedContentCategoriesPath()
        {
            return "categories";
        }

        /// <summary>
        /// The Guid is formatted with its default hyphenated form, for example
        /// `categories/xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx`.
        /// </summary>
        public static string RelatedContentCategoriesPath(Guid categoryId)
        {
            return string.Format("categories/{0}", categoryId);
        }
    }
}

/*
 * Builds the colon-separated resource and action strings used in permission checks from fixed
 * names and ids. The strings are matched exactly elsewhere, so their format must not drift.
 */
using System;

namespace AVAIL.Infrastructure.Models
{
	public class Permissions
	{
		#region constants
		public const string Account        = "account";
		public const string Content        = "content";
		public const string RelatedContent = "relatedcontent";
		public const string Categories     = "categories";

		public const string Read           = "read";
		public const string Create         = "create";
		public const string Update         = "update";
		public const string Delete         = "delete";
		public const string Download       = "download";
		#endregion

		public enum Action
		{
			Read,
			Create,
			Update,
			Delete,
			Download,
		}

		/// <summary>
		/// The enum name is lowercased, so Action.Download gives "categories:download" and
		/// Action.Read gives "categories:read".
		/// </summary>
		public static string CategoriesAction(Action action) =>
			$"{Categories}:{action.ToString().ToLower()}";
		public static string RelatedContentAction(Action action) =>
			$"{RelatedContent}:{action.ToString().ToLower()}";

		/// <summary>
		/// A null id formats as empty text, which gives "account::categories".
		/// </summary>
		public static string AccountCategoriesResource(Guid? accountId) =>
			$"{Account}:{accountId}:{Categories}";

		public static string AccountCategoriesResource(Guid accountId) =>
			$"{Account}:{accountId}:{Categories}";

		public static string ContentCategoriesResource(Guid contentId) =>
			$"{Content}:{contentId}:{Categories}";

		/// <summary>
		/// For example, this gives "content:{contentId}:relatedcontent", where the Guid uses its
		/// default hyphenated form.
		/// </summary>
		public static string RelatedContentResource(Guid contentId) =>
			$"{Content}:{contentId}:{Permissions.RelatedContent}";

		/// <summary>
		/// This adds the related id to the resource that the one-argument overload builds.
		/// </summary>
		public static string RelatedContentResource(Guid contentId, Guid relatedContentId) =>
			$"{Content}:{contentId}:{Permissions.RelatedContent}:{relatedContentId}";
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AVAIL.Infrastructure.Models
{
	public class RelatedContent
	{
		[JsonProperty("id")]
		public Guid               Id              { get; set; }

		[JsonProperty("content_id")]
		public Guid               ContentId       { get; set; }

		[JsonProperty("display_title")]
		public string             DisplayTitle    { get; set; }

		[JsonProperty("thumbnails")]
		public RelatedContentThumbnails Thumbnails { get; set; }

		[JsonProperty("location")]
		public string                   Location   { get; set; }

		[JsonProperty("category")]
		public ContentCategory          Category   { get; set; }

		/// <summary>
		/// This defaults to an empty list so that ContainsPermission can enumerate it, unless the
		/// JSON explicitly sets it to null.
		/// </summary>
		[JsonProperty("permissions")]
		public IEnumerable<Permission>  Permissions { get; set; } = new List<Permission>();

		public class RelatedContentThumbnails
		{
			[JsonProperty("small_preview")]
			public string SmallPreview { get; set; }

			[JsonProperty("large_preview")]
			public string LargePreview { get; set; }
		}
	}

	public class GetRelatedContentResponse
	{
		[JsonProperty("results")]
		public IEnumerable<RelatedContent> Results { get; set; }
		[JsonProperty("permissions")]
		public IEnumerable<Permission>     Permissions { get; set; }
	}

	public class GetRelatedContentRequest
	{
		public GetRelatedContentRequest(Guid sourceContentId) =>
			SourceContentId = sourceContentId;

		public Guid SourceContentId { get; private set; }
	}

	public class GetRelatedContentItemRequest
	{
		public Guid SourceContentId { get; private set; }
		public Guid TargetContentId { get; private set; }

		public GetRelatedContentItemRequest(Guid sourceContentId, Guid targetContentId)
		{
			SourceContentId = sourceContentId;
			TargetContentId = targetContentId;
		}
	}

	public class CreateRelatedContentRequest
	{
		[JsonProperty("target_content_id")]
		public Guid TargetContentId { get; set; }

		[JsonProperty("category_id")]
		public Guid CategoryId { get; set; }
	}

	public class CreateRelatedContentResponse
	{
		[JsonProperty("results")]
		public IEnumerable<RelatedContent> Results { get; set; }

		public CreateRelatedContentResponse() { }

		public CreateRelatedContentResponse(IEnumerable<RelatedContent> results) =>
			Results = results;

		/// <summary>
		/// Wraps a single result in a one-item list.
		/// </summary>
		public CreateRelatedContentResponse(RelatedContent result) :
			this(new List<RelatedContent> { result })
		{ }
	}

	public class DeleteRelatedContentRequest
	{
		[JsonProperty("id")]
		public Guid Id { get; private set; }

		public DeleteRelatedContentRequest(Guid id) => Id = id;
	}

	public static class RelatedContentExtensions
	{
		/// <summary>
		/// This extension checks if the list of permissions contains the associated permissions given the resource and claim values
		/// </summary>
		/// <returns><c>true</c>, if permission was contained, <c>false</c> otherwise.</returns>
		/// <param name="result">Result containing a list of permissions</param>
		/// <param name="resource">Resource string value</param>
		/// <param name="claimValue">Claim string value</param>
		public static bool ContainsPermission(this GetRelatedContentResponse result, string resource, string claimValue)
		{
			if (result == null)
			{
				return false;
			}
			// A resource matches only when it equals the given value. For example,
			// "content:{id}:relatedcontent" does not match "content:{id}:relatedcontent:{other}".
			// The action must match exactly. Permissions has no default here, so a response
			// without it throws.
			return result.Permissions.Any(x => x.Resource.Any(y => y == resource) && x.Action.Any(y=>y==claimValue));
		}

		/// <summary>
		/// This extension checks if the associated permissions given the claim value exists within a related content object
		/// </summary>
		/// <returns><c>true</c>, if permission was contained, <c>false</c> otherwise.</returns>
		/// <param name="relatedContent">Related content object</param>
		/// <param name="claimValue">Claim value.</param>
		public static bool ContainsPermission(this RelatedContent relatedContent, string claimValue)
		{
			if (relatedContent == null)
			{
				return false;
			}
			// Only the action is checked here, not the resource.
			return relatedContent.Permissions.Any(x => x.Action.Any(y => y == claimValue));
		}
	}
}

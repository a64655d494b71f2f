/*
 * Wraps the content endpoints of the web API. Each method builds a V1HttpRequest whose Uri comes
 * from a ContentPaths helper and whose Payload, when there is one, is the caller's object. It then
 * hands the request to the inherited GetAsync, PostAsync, PutAsync or DeleteAsync helper that
 * matches the HTTP verb. The methods keep no state of their own, so they can be called in any
 * order. Identifiers reach the path as strings, mostly the content's Avaid and the channel's Id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients.Internal;
using Common.Logging;
using Hydrogen.Net.Core.Models;

namespace Avail.WebAPI.SDK.Clients.V1
{
	public class ContentClient : AvailClient
	{
		/// <summary>
		/// Every ContentClient creates its own HttpClient rather than sharing one, and pairs it
		/// with the caller's RequestContext.
		/// </summary>
		public ContentClient(RequestContext context) : base(new System.Net.Http.HttpClient(), context)
		{  }

		/// <summary>
		/// Guid.ToString() gives the 36-character hyphenated form used as the path segment. The
		/// response is read as the concrete Content type and returned through IContent.
		/// </summary>
		public async Task<IContent> GetAsync(Guid id, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.GetContentPath(id.ToString())
			};
			return await GetAsync<Content>(request, ct);
		}
		/// <summary>
		/// Both ids are formatted into the path, id first and relatedContentId second.
		/// </summary>
		public async Task<IContent> GetAsync(Guid id, Guid relatedContentId, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.GetContentPath(id.ToString(), relatedContentId.ToString())
			};
			return await GetAsync<Content>(request, ct);
		}
		/// <summary>
		/// The content's Avaid and the channel's Id key the path, and the comment is the body. The
		/// method returns the Comment read from the response, not the object passed in.
		/// </summary>
		public async Task<IComment> AddCommentAsync(IChannel channel, IContent content, IComment comment, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.AddCommentPath(content.Avaid, channel.Id.ToString()),
				Payload = comment
			};

            return await PostAsync<Comment>(request, ct);
		}
		public async Task RemoveCommentAsync(IContent content, IComment comment, CancellationToken ct = default)
		{
			// This fills a missing Content from the argument and so changes the caller's comment
			// object. If the comment already has a Content, that one is kept, and its Avaid, not
			// content.Avaid, builds the path.
			if (comment.Content == null)
				comment.Content = content;
			// Content is still null here only when both the comment's Content and the content
			// argument were null.
			if (comment.Content == null)
				throw new NullReferenceException("Content property must be set on the Comment.");

			var request = new V1HttpRequest
			{
				Uri = ContentPaths.RemoveContentCommentsPath(comment.Content.Avaid),
				Payload = comment
			};

			await DeleteAsync(request, ct);
		}
		/// <summary>
		/// Unlike the other comment methods, no channel is passed; the second path segment is
		/// always the string of Guid.Empty.
		/// </summary>
		public async Task<List<Comment>> GetCommentsAsync(IContent content, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.GetCommentsPath(content.Avaid, Guid.Empty.ToString()),
			};
			return await GetAsync<List<Comment>>(request, ct);
		}
		public async Task AddParametersAsync(IList<IContent> content, IList<IParameter> parameters, CancellationToken ct = default)
		{
			// Content items and parameters travel together in one DTO body, so the path carries no
			// id and several items go in a single post.
			var payload = new ContentParametersDTO(content, parameters);
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.AddParametersPath(),
				Payload = payload
			};
			await PostAsync(request, ct);
		}
		/// <summary>
		/// Handles one content item: its Avaid is in the path and the parameter list is the body of
		/// the DELETE.
		/// </summary>
		public async Task DeleteParametersAsync(IContent content, IList<IParameter> parameters, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.DeleteParametersPath(content.Avaid),
				Payload = parameters
			};
			await DeleteAsync(request, ct);
		}
		public async Task AddFlagAsync(IChannel channel, IContent content, FlagDTO flag, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.AddFlagPath(content.Avaid, channel.Id.ToString()),
				Payload = flag
			};
			await PostAsync(request, ct);
		}
		public async Task RemoveFlagAsync(IChannel channel, IContent content, FlagDTO flag, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.DeleteFlagPath(content.Avaid, channel.Id.ToString()),
				Payload = flag
			};
			await DeleteAsync(request, ct);
		}
		public async Task RemoveInvalidPathFromContentAsync(string avaid, string path, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.RemoveContentLocationPath(avaid),
				Payload = path
			};
			await DeleteAsync(request, ct);
		}
		public async Task UpdateContentHashAsync(UpdateHashDTO hashDTO, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.UpdateContentHash(),
				Payload = hashDTO
			};
			await PutAsync(request, ct);
		}
        public async Task AddContentToPublishedChannelAsync(Guid channelId, CloudContent cloudContent, CancellationToken ct = default)
        {
            var request = new V1HttpRequest
            {
                Uri = ContentPaths.AddContentToPublishedChannel(channelId),
                Payload = cloudContent
            };
            await PutAsync(request, ct);
        }
        /// <summary>
        /// Posts the root name as the body and returns the folder id string read from the response.
        /// </summary>
        public async Task<string> GetFileRootFolderIdAsync(string rootName, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.GetFileRootFolderId(),
				Payload = rootName
			};
			return await PostAsync<string>(request, ct);
		}
		public async Task UpdateThumbnailsAsync(string contentId, Thumbnail thumbnail, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.UpdateThumbnailsPath(contentId),
				Payload = thumbnail
			};
			await PutAsync(request, ct);
		}
		public async Task DeleteVirtualizedThumbnailAsync(Guid contentId, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.DeleteVirtualizedThumbnail(contentId.ToString()),
			};
			await DeleteAsync(request, ct);
		}
		public async Task LogChangesAsync(ChangeLogItemDTO change, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.LogChanges(),
				Payload = change
			};
			await PutAsync(request, ct);
		}
		/// <summary>
		/// Unlike most methods here, the path uses content.Id rather than Avaid. The download
		/// location is the body, and the Content read from the response is returned.
		/// </summary>
		public async Task<IContent> ContentDownloadedAsync(IChannel channel, IContent content, string downloadLocation, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.ContentDownloadedPath(channel.Id.ToString(), content.Id.ToString()),
				Payload = downloadLocation
			};
			return await PostAsync<Content>(request, ct);
		}

		public async Task UpdateParametersAsync(IChannel channel, UpdateParameterDTO update, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = ContentPaths.UpdateParametersPath(channel.Id.ToString()),
				Payload = update
			};
			await PutAsync(request, ct);
		}

    }
}

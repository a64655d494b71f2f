/*
 * Turns a CreateOrUpdateContentRequest into an ordered list of JSON Patch operations for one
 * content item, carrying the caller's request index. The constructors chain: the parameterless one
 * creates the list, the Guid one sets ContentId, and the full one appends operations in a fixed
 * order. For example, one channel add and two tag adds give five operations: the channel add, both
 * tag adds, then the avaid and name replacements. AddPatch lets callers append further operations
 * afterwards.
 */
using System;
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Models.Requests
{
    public class ContentUpdateRequest
    {
        /// <summary>
        /// Taken from the index passed to the building constructor; it stays zero when either of
        /// the other constructors is used.
        /// </summary>
        public int RequestId { get; set; }

        public Guid ContentId { get; set; }

        public List<JsonPatchDocument> ContentPatch { get; set; } = new List<JsonPatchDocument>();

        public ContentUpdateRequest()
        {
            ContentPatch = new List<JsonPatchDocument>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so ContentPatch exists before anything is added.
        /// </summary>
        public ContentUpdateRequest(Guid contentId)
            : this()
        {
            ContentId = contentId;
        }

        /// <summary>
        /// Order of the patches is channel adds, channel removals, tag adds, tag removals, images,
        /// avaid, then name.
        /// </summary>
        public ContentUpdateRequest(CreateOrUpdateContentRequest currentContent, int index)
            : this(currentContent.Id)
        {
            RequestId = index;

            // Each channel becomes its own add operation on "/channels" carrying only its Id. An
            // empty list adds nothing, and a null list throws in foreach.
            foreach (var channel in currentContent.ChannelsToAdd)
            {
                ContentPatch.Add(
                    new ContentChannelJsonPatchDocument(OperationType.Add,
                        new ContentChannelPatch
                        {
                            Id = channel.Id
                        }));
            }

            // TagsToRemove produces patches after the tag adds.
            foreach (var removeChannel in currentContent.ChannelsToRemove)
            {
                ContentPatch.Add(
                    new ContentChannelJsonPatchDocument(OperationType.Remove,
                        new ContentChannelPatch
                        {
                            Id = removeChannel.Id
                        }));
            }

            // Tags are patched as key/value pairs, with one operation per tag.
            foreach (var parameter in currentContent.TagsToAdd)
            {
                ContentPatch.Add(
                    new ContentTagJsonPatchDocument(OperationType.Add,
                        new ContentTagPatch
                        {
                            Key = parameter.Key,
                            Value = parameter.Value
                        }));
            }

            foreach (var removeParameter in currentContent.TagsToRemove)
            {
                ContentPatch.Add(
                    new ContentTagJsonPatchDocument(OperationType.Remove,
                        new ContentTagPatch
                        {
                            Key = removeParameter.Key,
                            Value = removeParameter.Value
                        }));
            }

            // The images replace is added only when both previews are non-empty, so a lone preview
            // never yields a half-filled payload.
            if (!string.IsNullOrEmpty(currentContent.SmallPreview) && !string.IsNullOrEmpty(currentContent.LargePreview))
            {
                var imagePatch = new ContentPreviewJsonPatch
                {
                    SmallPreview = new Image
                    {
                        Value = currentContent.SmallPreview
                    },
                    LargePreview = new Image
                    {
                        Value = currentContent.LargePreview
                    }
                };

                ContentPatch.Add(new ContentPreviewJsonPatchDocument(OperationType.Replace,
                    imagePatch));
            }

            // The avaid and name replacements are appended unconditionally, even when their values
            // are null, so every request built here ends with these two operations.
            ContentPatch.Add(new ContentAvaidJsonPatchDocument(OperationType.Replace, currentContent.Avaid));

            // DisplayTitle, not Title, supplies the value sent to the "/name" path.
            ContentPatch.Add(new ContentTitleJsonPatchDocument(OperationType.Replace, currentContent.DisplayTitle));
        }
        
        /// <summary>
        /// Appends after whatever the constructor produced, so added patches come after the name
        /// replacement.
        /// </summary>
        public void AddPatch(JsonPatchDocument jsonPatchDocument)
        {
            ContentPatch.Add(jsonPatchDocument);
        }
    }
}

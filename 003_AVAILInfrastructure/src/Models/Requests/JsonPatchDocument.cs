/*
 * Models single JSON Patch operations that Newtonsoft.Json serializes under the keys op, path and
 * value. The base constructor turns an OperationType into its lowercase name. Each subclass fixes
 * the path, so callers choose only the operation and the payload. ContentUpdateRequest assembles
 * these into a content item's patch list.
 */
using Newtonsoft.Json;

namespace AVAIL.Infrastructure.Models.Requests
{
    public class JsonPatchDocument
    {
        /// <summary>
        /// Leaves all three properties null; the typed subclasses always go through the
        /// three-argument constructor.
        /// </summary>
        public JsonPatchDocument()
        {
           
        }

        public JsonPatchDocument(OperationType operation, string path, object value)
            : this()
        {
            // For example, OperationType.Replace becomes "replace" through ToOpString.
            this.Operation = operation.ToOpString();
            Path = path;
            Value = value;
        }

        [JsonProperty("op")]
        public string Operation { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        /// <summary>
        /// Declared as object, so the serializer writes whatever runtime payload was given, such as
        /// a ContentTagPatch or a plain string.
        /// </summary>
        [JsonProperty("value")]
        public virtual object Value { get; set; }
    }

    /// <summary>
    /// Targets "/tags" with a key/value payload.
    /// </summary>
    public class ContentTagJsonPatchDocument : JsonPatchDocument
    {
        public ContentTagJsonPatchDocument(OperationType operation, ContentTagPatch value)
            : base(operation, "/tags", value)
        {
        }
    }

    public class ContentChannelJsonPatchDocument : JsonPatchDocument
    {
        public ContentChannelJsonPatchDocument(OperationType operation, ContentChannelPatch value)
            : base(operation, "/channels", value)
        {
        }
    }
    
    public class ContentPreviewJsonPatchDocument : JsonPatchDocument
    {
        public ContentPreviewJsonPatchDocument(OperationType operation, ContentPreviewJsonPatch value)
            : base(operation, "/images", value)
        {
        }
    }

    /// <summary>
    /// The avaid and title subclasses carry a bare string as their value.
    /// </summary>
    public class ContentAvaidJsonPatchDocument : JsonPatchDocument
    {
        public ContentAvaidJsonPatchDocument(OperationType operation, string value)
            : base(operation, "/avaid", value)
        {
        }
    }
    
    public class ContentTitleJsonPatchDocument : JsonPatchDocument
    {
        public ContentTitleJsonPatchDocument(OperationType operation, string value)
            : base(operation, "/name", value)
        {
        }
    }
    
    /// <summary>
    /// Targets "/displayName", which is separate from the "/name" path used by the title document.
    /// </summary>
    public class ContentDisplayTitleJsonPatchDocument : JsonPatchDocument
    {
        public ContentDisplayTitleJsonPatchDocument(OperationType operation, string value)
            : base(operation, "/displayName", value)
        {
        }
    }
}

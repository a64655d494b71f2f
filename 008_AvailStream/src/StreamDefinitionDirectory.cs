using System;

namespace Avail.Stream
{
    /// <summary>
    /// A folder of a stream definition: the path as the user gave it and the path it resolves to.
    /// Two directories are equal when both paths (ignoring case) and IncludeSubPaths match.
    /// </summary>
    public class StreamDefinitionDirectory : IStreamDefinitionDirectory, IEquatable<StreamDefinitionDirectory>
    {
        public bool IncludeSubPaths { get; set; }

        public string ResolvedPath { get; set; }

        public string UserSpecifiedPath { get; set; }

        public StreamDefinitionDirectory()
        {
        }

        /// <summary>
        /// The path is taken both as given and as resolved.
        /// </summary>
        public StreamDefinitionDirectory(string path, bool includeSubPaths) : this(path, path, includeSubPaths)
        {
        }

        public StreamDefinitionDirectory(string userSpecifiedPath, string resolvedPath, bool includeSubPaths)
        {
            UserSpecifiedPath = userSpecifiedPath;
            ResolvedPath = resolvedPath;
            IncludeSubPaths = includeSubPaths;
        }

        public bool Equals(StreamDefinitionDirectory other)
        {
            if (other == null)
                return false;

            return IncludeSubPaths == other.IncludeSubPaths
                && string.Equals(UserSpecifiedPath, other.UserSpecifiedPath, StringComparison.OrdinalIgnoreCase)
                && string.Equals(ResolvedPath, other.ResolvedPath, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StreamDefinitionDirectory);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(UserSpecifiedPath ?? string.Empty)
                ^ StringComparer.OrdinalIgnoreCase.GetHashCode(ResolvedPath ?? string.Empty)
                ^ IncludeSubPaths.GetHashCode();
        }
    }
}

/*
 * Directory entry with a user-given path, a resolved path, and whether subpaths are included.
 */
namespace Avail.Stream
{
    public interface IStreamDefinitionDirectory
    {
        bool IncludeSubPaths { get; }

        string ResolvedPath { get; }

        string UserSpecifiedPath { get; }
    }
}

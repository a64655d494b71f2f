using Avail.Stream;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// A directory a stream definition watches.
    /// </summary>
    public class StreamDirectoryViewModel : ViewModelBase
    {
        private string _directory;
        private bool _includeSubPaths;

        public StreamDirectoryViewModel(string directory, bool includeSubPaths)
        {
            _directory = directory;
            _includeSubPaths = includeSubPaths;
        }

        public string Directory
        {
            get => _directory;
            set => Set(ref _directory, value);
        }

        public bool IncludeSubPaths
        {
            get => _includeSubPaths;
            set => Set(ref _includeSubPaths, value);
        }

        public static implicit operator StreamDefinitionDirectory(StreamDirectoryViewModel other)
        {
            return new StreamDefinitionDirectory(other.Directory, other.IncludeSubPaths);
        }
    }
}

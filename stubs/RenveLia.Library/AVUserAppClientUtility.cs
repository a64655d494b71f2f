// Plain stand-in for the maker's client of its local content library service (namespace RenveLia).
// The stand-in does not contact the service: it records each RPC file the add-in hands over, and
// that record is the library's content (FamilyUtility.ResyncSelectionTable reads it).
using System.Collections.Generic;

namespace RenveLia
{
    public static class AVUserAppClientUtility
    {
        private static readonly List<string> mLibraryPaths = new List<string>();

        /// <summary>The RPC files added to the local library, in order.</summary>
        public static IList<string> LibraryPaths
        {
            get
            {
                lock (mLibraryPaths)
                {
                    return mLibraryPaths.ToArray();
                }
            }
        }

        public static void AddRPCToAVCLSDB(string path)
        {
            lock (mLibraryPaths)
            {
                if (!mLibraryPaths.Contains(path))
                {
                    mLibraryPaths.Add(path);
                }
            }
        }
    }
}

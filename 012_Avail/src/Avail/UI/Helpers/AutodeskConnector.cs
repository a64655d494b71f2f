using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Avail.UI.Helpers
{
    /// <summary>
    /// Files dragged from the Autodesk desktop connector's virtual folders arrive without a file
    /// drop list; the shell names them in the "FileNameW" format instead.
    /// </summary>
    public static class AutodeskConnector
    {
        private const string FILE_NAME_FORMAT = "FileNameW";

        public static bool ContainsAutodeskConnectorData(IDataObject dataObject)
        {
            return dataObject != null && dataObject.GetDataPresent(FILE_NAME_FORMAT);
        }

        public static List<string> GetAutodeskConnectorPaths(IDataObject dataObject)
        {
            return (dataObject.GetData(FILE_NAME_FORMAT) as string[])?.Where(x => !string.IsNullOrEmpty(x)).ToList() ?? new List<string>();
        }
    }
}

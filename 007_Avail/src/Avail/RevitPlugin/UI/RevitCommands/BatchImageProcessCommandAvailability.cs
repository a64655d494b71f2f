/*
 * Enables the thumbnail generator command only when the current credentials allow it. The UI
 * application and category set are not used.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Helpers;

namespace Avail.RevitPlugin.UI.RevitCommands
{
    public class BatchImageProcessCommandAvailability : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication uiApp, CategorySet catSet)
        {
            if (RevitApp.Credentials.CanSeeThumbnailGenerator)
            {
                return true;
            }
            
            return false;
        }
    }
}

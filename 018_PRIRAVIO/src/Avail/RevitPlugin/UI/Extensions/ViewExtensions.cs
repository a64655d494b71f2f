using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Extensions
{
    public static class ViewExtensions
    {
        /// <summary>
        /// The reference markers drawn in the view, each with its kind: "Section", "Callout" or
        /// "Elevation".
        /// </summary>
        public static Dictionary<ElementId, string> GetReferenceViewIds(View view)
        {
            var referenceViewIds = new Dictionary<ElementId, string>();
            foreach (var id in view.GetReferenceSections())
            {
                referenceViewIds[id] = "Section";
            }

            foreach (var id in view.GetReferenceCallouts())
            {
                referenceViewIds[id] = "Callout";
            }

            foreach (var id in view.GetReferenceElevations())
            {
                referenceViewIds[id] = "Elevation";
            }

            return referenceViewIds;
        }
    }
}

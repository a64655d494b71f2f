using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Helpers
{
    public static class GraphicOverrideHelper
    {
        /// <summary>
        /// Overrides copied from another document name patterns by that document's ids. Each
        /// pattern id is replaced by the id of the target document's pattern with the same name
        /// (targetPatterns), or cleared when the target has none.
        /// </summary>
        public static void UpdatePatternElements(Document sourceDocument, ICollection<Element> targetPatterns, OverrideGraphicSettings settings)
        {
            settings.SetSurfaceForegroundPatternId(Map(sourceDocument, targetPatterns, settings.SurfaceForegroundPatternId));
            settings.SetSurfaceBackgroundPatternId(Map(sourceDocument, targetPatterns, settings.SurfaceBackgroundPatternId));
            settings.SetCutForegroundPatternId(Map(sourceDocument, targetPatterns, settings.CutForegroundPatternId));
            settings.SetCutBackgroundPatternId(Map(sourceDocument, targetPatterns, settings.CutBackgroundPatternId));
            settings.SetProjectionLinePatternId(Map(sourceDocument, targetPatterns, settings.ProjectionLinePatternId));
            settings.SetCutLinePatternId(Map(sourceDocument, targetPatterns, settings.CutLinePatternId));
        }

        private static ElementId Map(Document sourceDocument, ICollection<Element> targetPatterns, ElementId sourceId)
        {
            if (sourceId == null || sourceId == ElementId.InvalidElementId)
            {
                return ElementId.InvalidElementId;
            }

            var source = sourceDocument.GetElement(sourceId);
            var target = source == null ? null : targetPatterns.FirstOrDefault(x => x.Name == source.Name && x.GetType() == source.GetType());
            return target?.Id ?? ElementId.InvalidElementId;
        }
    }
}

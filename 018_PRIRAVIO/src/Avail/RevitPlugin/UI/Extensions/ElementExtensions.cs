using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Avail.RevitPlugin.UI.Extensions
{
    /// <summary>
    /// Element helpers the host API does not offer: the room an element stands in, the line of a
    /// reference marker, whether graphic overrides are set.
    /// </summary>
    public static class ElementExtensions
    {
        /// <summary>
        /// The room that contains the element's location point, or null. An empty list given as
        /// rooms is filled with the document's rooms, so a caller can pass the same list for many
        /// elements and the rooms are collected once.
        /// </summary>
        public static Room DetermineRoom(this Element element, List<Room> rooms = null)
        {
            if (!(element.Location is LocationPoint locationPoint))
            {
                return null;
            }

            if (rooms == null)
            {
                rooms = element.Document.GetRooms();
            }
            else if (rooms.Count == 0)
            {
                rooms.AddRange(element.Document.GetRooms());
            }

            return rooms.FirstOrDefault(room => room.IsPointInRoom(locationPoint.Point));
        }

        /// <summary>
        /// The two ends of a reference marker (section, callout or elevation) as drawn in the
        /// view: the corners of its box in that view.
        /// </summary>
        public static Tuple<XYZ, XYZ> GetSectionLine(this Element marker, View view)
        {
            var box = marker.get_BoundingBox(view);
            if (box == null)
            {
                throw new InvalidOperationException($"The marker '{marker.Name}' has no extent in view '{view.Name}'.");
            }

            return new Tuple<XYZ, XYZ>(box.Min, box.Max);
        }

        /// <summary>
        /// True when any pattern, halftone or transparency override is set.
        /// </summary>
        public static bool HasGraphicOverrides(this OverrideGraphicSettings settings)
        {
            return settings.SurfaceForegroundPatternId != ElementId.InvalidElementId
                   || settings.SurfaceBackgroundPatternId != ElementId.InvalidElementId
                   || settings.CutForegroundPatternId != ElementId.InvalidElementId
                   || settings.CutBackgroundPatternId != ElementId.InvalidElementId
                   || settings.ProjectionLinePatternId != ElementId.InvalidElementId
                   || settings.CutLinePatternId != ElementId.InvalidElementId
                   || settings.Halftone
                   || settings.Transparency != 0;
        }
    }
}

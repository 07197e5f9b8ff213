/*
 * Finds elements, rooms and edges in a view's document and does plane arithmetic on points.
 * SelectedElements filters with GeometryJsonConverter.CanConvert, so it follows whatever types
 * that converter accepts. The distance helpers give true lengths only when the normal has unit
 * length.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;

namespace InteriorElevation
{
    /// <summary>
    /// Which documents SelectedElements reads: the host document alone, or linked documents too.
    /// </summary>
    public enum HostOrLinked
    {
        Document,
        Both
    }

    /// <summary>
    /// Model lookups and plane formulas shared by the converters.
    /// </summary>
    public static class Util
    {
        public static string DocumentGUID(this Document document)
        {
            return document.CreationGUID.ToString();
        }

        /// <summary>
        /// The elements in the view of the kinds that GeometryJsonConverter writes.
        /// </summary>
        public static IEnumerable<Element> SelectedElements(View view, HostOrLinked hostOrLinked)
        {
            var geometryConverter = new GeometryJsonConverter(view);
            var collectors = new List<FilteredElementCollector> { new FilteredElementCollector(view.Document, view.Id) };
            if (hostOrLinked == HostOrLinked.Both)
            {
                // Each link instance adds a collector over its linked document in the same view,
                // chained after the host's collector.
                foreach (var link in new FilteredElementCollector(view.Document).OfClass(typeof(RevitLinkInstance)))
                {
                    collectors.Add(new FilteredElementCollector(view.Document, view.Id, link.Id));
                }
            }
            return collectors.SelectMany(collector => collector).Where(e => geometryConverter.CanConvert(e.GetType()));
        }

        /// <summary>
        /// The room in the view that holds the point, or null.
        /// </summary>
        public static Room GetRoomAtPoint(XYZ point, View view)
        {
            var rooms = new FilteredElementCollector(view.Document, view.Id).WherePasses(new RoomFilter());
            // The first room in collector order whose test passes is returned, so where rooms
            // overlap the earlier one wins; the result is null when no room holds the point.
            return rooms.Cast<Room>().FirstOrDefault(room => room.IsPointInRoom(point));
        }

        /// <summary>
        /// Only solids at the top level of the geometry are read; instances and other objects are
        /// skipped.
        /// </summary>
        public static IEnumerable<IList<XYZ>> EdgesOfRoof(RoofBase roof)
        {
            return roof.get_Geometry(new Options()).OfType<Solid>().SelectMany(EdgeXYZs);
        }

        public static List<IList<XYZ>> EdgeXYZs(Solid solid)
        {
            return solid.Edges.Cast<Edge>().Select(edge => edge.Tessellate()).ToList();
        }

        /// <summary>
        /// The result is positive on the side the normal points to; e.g. normal (0, 0, 1), origin
        /// (0, 0, 2) and point (5, 5, 5) give 3.
        /// </summary>
        public static double SignedDistanceTo(Plane plane, XYZ point)
        {
            return plane.Normal.DotProduct(point - plane.Origin);
        }

        public static double SignedDistanceTo(PlanarFace face, XYZ point)
        {
            return face.FaceNormal.DotProduct(point - face.Origin);
        }

        /// <summary>
        /// Moves the point back along the normal by its signed distance; in the example above, (5,
        /// 5, 5) lands on (5, 5, 2).
        /// </summary>
        public static XYZ ProjectOnto(Plane plane, XYZ point)
        {
            return point - plane.Normal * SignedDistanceTo(plane, point);
        }

        public static GeometryObject GetFaceFromReference(Document document, Reference reference)
        {
            return document.GetElement(reference).GetGeometryObjectFromReference(reference);
        }
    }
}

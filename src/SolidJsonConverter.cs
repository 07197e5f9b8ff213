/*
 * Writes a Revit Solid as an object holding its volume, surface area and edge endpoints, and can
 * add the triangles of each face. Given a plane, it keeps only the edges whose two endpoints both
 * lie on that plane, and writes all edges when none do. Reading is not supported.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace InteriorElevation
{
    public class SolidJsonConverter : JsonConverter<Solid>
    {
        /// <summary>
        /// Null means the edges are not filtered.
        /// </summary>
        Plane _plane;
        bool _withFaces;
        public SolidJsonConverter(Plane plane = null, bool withFaces = false)
        {
            _plane = plane;
            _withFaces = withFaces;
        }
        public override Solid ReadJson(JsonReader reader, Type objectType, Solid existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
        public override void WriteJson(JsonWriter writer, Solid solid, JsonSerializer serializer)
        {
            dynamic val = new ExpandoObject();
            val.Volume = solid.Volume;
            val.SurfaceArea = solid.SurfaceArea;

            var edges = Util.EdgeXYZs(solid);
            if (_plane == null)
            {
                val.Edges = edges;
            }
            else
            {
                // Both endpoints must lie within 1E-6 of the plane in model units, so an edge that
                // only crosses the plane is dropped.
                var onPlane = edges.Where(edge => Math.Abs(Util.SignedDistanceTo(_plane, edge[0])) < 1E-6 && Math.Abs(Util.SignedDistanceTo(_plane, edge[1])) < 1E-6);
                // If no edge lies in the plane, the full edge set is written instead of an empty
                // list.
                if (onPlane.Count() > 0)
                {
                    val.Edges = onPlane;
                }
                else
                {
                    val.Edges = edges;
                }
            }

            if (_withFaces)
            {
                var triangulatedFaces = new List<List<List<XYZ>>>();
                foreach (var face in solid.Faces)
                {
                    var triangulated = new List<List<XYZ>>();
                    var mesh = ((Face)face).Triangulate();
                    // A face whose triangulation is null is left out, so list positions may not
                    // match face order and the list can be shorter than the face count.
                    if (mesh != null)
                    {
                        for (int i = 0; i < mesh.NumTriangles; i++)
                        {
                            var triangle = mesh.get_Triangle(i);
                            // Keeps each triangle's three vertices in the mesh's own order.
                            var vertices = new XYZ[] { triangle.get_Vertex(0), triangle.get_Vertex(1), triangle.get_Vertex(2) };
                            triangulated.Add(vertices.ToList());
                        }
                        triangulatedFaces.Add(triangulated);
                    }
                }
                val.TriangulatedFaces = triangulatedFaces;
            }

            // Stops a $type entry on the ExpandoObject. The serializer gets its setting back after
            // it.
            Serialization.WriteWithoutTypeNames(writer, val, serializer);
        }
        bool filterEdgesByPlane(IList<XYZ> edge)
        {
            return Math.Abs(Util.SignedDistanceTo(_plane, edge[0])) < 1E-6 && Math.Abs(Util.SignedDistanceTo(_plane, edge[1])) < 1E-6;
        }
    }
}

// Stand-in for Revit's API (Autodesk.Revit.DB geometry): only the members that InteriorElevation
// calls. Formulas compute; there is no geometry kernel, so shapes are what the model holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => a + -b;
        public static XYZ operator -(XYZ a) => a * -1;
        public static XYZ operator *(XYZ a, double d) => new XYZ(a.X * d, a.Y * d, a.Z * d);
        public static XYZ operator /(XYZ a, double d) => a * (1 / d);
        public XYZ Negate() => -this;
        public double DotProduct(XYZ b) => X * b.X + Y * b.Y + Z * b.Z;
        public XYZ CrossProduct(XYZ b) => new XYZ(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
        public XYZ Normalize() => this / Math.Sqrt(DotProduct(this));
        public bool IsAlmostEqualTo(XYZ b) => Math.Sqrt((this - b).DotProduct(this - b)) < 1e-9;
    }

    public class Plane
    {
        public XYZ Normal { get; private set; }
        public XYZ Origin { get; private set; }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane { Normal = normal, Origin = origin };
    }

    public class Transform
    {
        public XYZ Origin { get; set; } = new XYZ(0, 0, 0);
        public XYZ BasisX { get; set; } = new XYZ(1, 0, 0);
        public XYZ BasisY { get; set; } = new XYZ(0, 1, 0);
        public XYZ BasisZ { get; set; } = new XYZ(0, 0, 1);
        public XYZ OfPoint(XYZ p) => Origin + BasisX * p.X + BasisY * p.Y + BasisZ * p.Z;
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Transform Transform { get; set; } = new Transform();
    }

    public abstract class GeometryObject { }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _objects = new List<GeometryObject>();
        public void Add(GeometryObject geometryObject) => _objects.Add(geometryObject);
        public IEnumerator<GeometryObject> GetEnumerator() => _objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Its geometry is held in model coordinates, as GetInstanceGeometry gives it.</summary>
    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement _geometry;
        public GeometryInstance(GeometryElement geometry) { _geometry = geometry; }
        public GeometryElement GetInstanceGeometry() => _geometry;
    }

    public class Options
    {
        public View View { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
    }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
        public abstract IList<XYZ> Tessellate();
    }

    public class Line : Curve
    {
        private XYZ[] _ends;
        /// <summary>
        /// Any two points are accepted, even equal ones, whereas Revit throws for a line shorter
        /// than its tolerance.
        /// </summary>
        public static Line CreateBound(XYZ start, XYZ end) => new Line { _ends = new[] { start, end } };
        public override XYZ GetEndPoint(int index) => _ends[index];
        public override IList<XYZ> Tessellate() => _ends.ToList();
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> _curves = new List<Curve>();
        /// <summary>
        /// Curves are appended without checking that each starts where the last one ended, which
        /// Revit's CurveLoop enforces by throwing.
        /// </summary>
        public void Append(Curve curve) => _curves.Add(curve);
        public bool IsOpen() => _curves.Where((c, i) => !c.GetEndPoint(1).IsAlmostEqualTo(_curves[(i + 1) % _curves.Count].GetEndPoint(0))).Any();
        public IEnumerator<Curve> GetEnumerator() => _curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PolyLine : GeometryObject
    {
        private IList<XYZ> _coordinates;
        public static PolyLine Create(IList<XYZ> coordinates) => new PolyLine { _coordinates = coordinates };
        public IList<XYZ> GetCoordinates() => _coordinates;
    }

    public class Point : GeometryObject { }

    public class Profile : GeometryObject { }

    public class Mesh : GeometryObject
    {
        internal readonly List<MeshTriangle> Triangles = new List<MeshTriangle>();
        public int NumTriangles => Triangles.Count;
        public MeshTriangle get_Triangle(int index) => Triangles[index];
    }

    public class MeshTriangle
    {
        private readonly XYZ[] _vertices;
        internal MeshTriangle(params XYZ[] vertices) { _vertices = vertices; }
        public XYZ get_Vertex(int index) => _vertices[index];
    }

    public class Edge
    {
        private readonly Curve _curve;
        public Edge(Curve curve) { _curve = curve; }
        public IList<XYZ> Tessellate() => _curve.Tessellate();
    }

    public class EdgeArray : List<Edge> { public int Size => Count; }

    public class FaceArray : List<Face> { public int Size => Count; }

    public abstract class Face : GeometryObject
    {
        public Reference Reference { get; set; }
        public IList<CurveLoop> EdgeLoops { private get; set; } = new List<CurveLoop>();
        public IList<CurveLoop> GetEdgesAsCurveLoops() => EdgeLoops;

        /// <summary>A fan over the outer loop's corners, so a convex face.</summary>
        public Mesh Triangulate()
        {
            var corners = EdgeLoops[0].Select(c => c.GetEndPoint(0)).ToList();
            var mesh = new Mesh();
            for (int i = 2; i < corners.Count; i++)
            {
                mesh.Triangles.Add(new MeshTriangle(corners[0], corners[i - 1], corners[i]));
            }
            return mesh;
        }
    }

    public class PlanarFace : Face
    {
        public XYZ FaceNormal { get; set; }
        public XYZ Origin { get; set; }
    }

    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; set; } = new FaceArray();
        public EdgeArray Edges { get; set; } = new EdgeArray();
        public double Volume { get; set; }
        public double SurfaceArea { get; set; }
    }

    public static class BooleanOperationsUtils
    {
        /// <summary>
        /// Keeps the faces and edges that lie on the positive side of the plane, on it included;
        /// with no kernel, it builds no new face where the plane cuts.
        /// </summary>
        public static Solid CutWithHalfSpace(Solid solid, Plane plane)
        {
            bool kept(IEnumerable<XYZ> points) => points.All(p => plane.Normal.DotProduct(p - plane.Origin) > -1e-9);
            var cut = new Solid();
            cut.Faces.AddRange(solid.Faces.Where(f => kept(f.GetEdgesAsCurveLoops().SelectMany(l => l).SelectMany(c => c.Tessellate()))));
            // The cut solid keeps Volume and SurfaceArea at zero because nothing recomputes them,
            // whereas Revit's result reports its real measures.
            cut.Edges.AddRange(solid.Edges.Where(e => kept(e.Tessellate())));
            return cut;
        }
    }
}

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;

namespace InteriorElevation.Example
{
    /// <summary>
    /// Builds a small model with the stand-in of Revit's API, as Revit would hold it.
    /// </summary>
    public static class Model
    {
        /// <summary>
        /// A room of 12 x 10 x 9 ft with two walls and a floor, and an interior elevation view
        /// looking east at the room's east face, on which its view plane lies. It is the active view.
        /// </summary>
        public static Document Build()
        {
            var doc = new Document();
            doc.Application.VersionName = "Revit 2025";
            doc.Application.VersionNumber = "2025";
            doc.Application.SubVersionNumber = "2025.0";
            doc.Application.VersionBuild = "25.0.0.0";
            doc.ProjectInformation.Author = "Example";
            var level = doc.Add(new Level { Name = "Level 1", Category = new Category { Name = "Levels" } });
            var walls = new Category { Name = "Walls" };
            var interior = doc.Add(new WallType { Name = "Interior - 6\"", Kind = WallKind.Basic, Width = 0.5, CompoundStructure = new CompoundStructure { LayerWidths = new List<double> { 0.05, 0.4, 0.05 } } });
            var generic = doc.Add(new WallType { Name = "Generic - 8\"", Kind = WallKind.Basic, Width = 0.75, CompoundStructure = new CompoundStructure { LayerWidths = new List<double> { 0.75 } } });
            doc.Add(new Wall { Name = "East", Category = walls, LevelId = level.Id, WallType = interior, Location = new LocationCurve { Curve = Line.CreateBound(new XYZ(12.25, 0, 0), new XYZ(12.25, 10, 0)) }, Geometry = new GeometryElement { Box(new XYZ(12, 0, 0), new XYZ(12.5, 10, 9)) } });
            doc.Add(new Wall { Name = "North", Category = walls, LevelId = level.Id, WallType = generic, Location = new LocationCurve { Curve = Line.CreateBound(new XYZ(0, 10.375, 0), new XYZ(12, 10.375, 0)) }, Geometry = new GeometryElement { Box(new XYZ(0, 10, 0), new XYZ(12, 10.75, 9)) } });
            doc.Add(new Floor { Name = "Floor", Category = new Category { Name = "Floors" }, LevelId = level.Id, Geometry = new GeometryElement { Box(new XYZ(0, 0, -1), new XYZ(12, 10, 0)) } });
            doc.Add(new Room { Name = "Office", Number = "101", Category = new Category { Name = "Rooms" }, LevelId = level.Id, Area = 120, Perimeter = 44, ClosedShell = new GeometryElement { Box(new XYZ(0, 0, 0), new XYZ(12, 10, 9)) }, BoundingBox = new BoundingBoxXYZ { Min = new XYZ(0, 0, 0), Max = new XYZ(12, 10, 9) } });
            var view = doc.Add(new ViewSection
            {
                Name = "Office - East", Title = "Elevation: Office - East", Category = new Category { Name = "Views" },
                Discipline = ViewDiscipline.Architectural, Scale = 48, GenLevel = level, LevelId = level.Id, ViewType = ViewType.Elevation,
                Origin = new XYZ(12, 10, 0), ViewDirection = new XYZ(-1, 0, 0), UpDirection = new XYZ(0, 0, 1), CropBoxActive = true, CropBoxVisible = true,
                // In the view's coordinates: right, up, and towards the viewer (depth is negative).
                CropBox = new BoundingBoxXYZ { Min = new XYZ(-1, -1, -12), Max = new XYZ(11, 10, 0), Transform = new Transform { Origin = new XYZ(12, 10, 0), BasisX = new XYZ(0, -1, 0), BasisY = new XYZ(0, 0, 1), BasisZ = new XYZ(-1, 0, 0) } },
            });
            view.GetCropRegionShapeManager().SetCropShape(Loop(new XYZ(12, 11, -1), new XYZ(12, -1, -1), new XYZ(12, -1, 10), new XYZ(12, 11, 10)));
            doc.ActiveView = view;
            return doc;
        }

        /// <summary>A closed loop of lines through the points.</summary>
        public static CurveLoop Loop(params XYZ[] points)
        {
            var loop = new CurveLoop();
            for (int i = 0; i < points.Length; i++)
            {
                loop.Append(Line.CreateBound(points[i], points[(i + 1) % points.Length]));
            }
            return loop;
        }

        /// <summary>An axis-aligned box: six faces with outward normals, and twelve edges.</summary>
        public static Solid Box(XYZ min, XYZ max)
        {
            // Corner i takes max in x, y and z where its bits 1, 2 and 4 are set.
            XYZ corner(int i) => new XYZ((i & 1) == 0 ? min.X : max.X, (i & 2) == 0 ? min.Y : max.Y, (i & 4) == 0 ? min.Z : max.Z);
            var size = max - min;
            var solid = new Solid { Volume = size.X * size.Y * size.Z, SurfaceArea = 2 * (size.X * size.Y + size.Y * size.Z + size.Z * size.X) };
            var faces = new (XYZ Normal, int[] Corners)[]
            {
                (new XYZ(-1, 0, 0), new[] { 0, 2, 6, 4 }), (new XYZ(1, 0, 0), new[] { 1, 5, 7, 3 }),
                (new XYZ(0, -1, 0), new[] { 0, 4, 5, 1 }), (new XYZ(0, 1, 0), new[] { 2, 3, 7, 6 }),
                (new XYZ(0, 0, -1), new[] { 0, 1, 3, 2 }), (new XYZ(0, 0, 1), new[] { 4, 6, 7, 5 }),
            };
            foreach (var (normal, corners) in faces)
            {
                solid.Faces.Add(new PlanarFace { FaceNormal = normal, Origin = corner(corners[0]), EdgeLoops = new List<CurveLoop> { Loop(corners.Select(corner).ToArray()) } });
            }
            for (int i = 0; i < 8; i++)
            {
                foreach (var bit in new[] { 1, 2, 4 }.Where(bit => (i & bit) == 0))
                {
                    solid.Edges.Add(new Edge(Line.CreateBound(corner(i), corner(i | bit))));
                }
            }
            return solid;
        }
    }
}

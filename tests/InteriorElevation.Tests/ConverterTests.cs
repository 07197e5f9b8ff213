/*
 * Checks the JSON shapes that the converters write for rooms, walls, roofs and loose geometry.
 * Each test builds a fresh model with Model.Build and reads the output back as a JToken through
 * Json.Write. A room's mode decides which of its parts appear in the output.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using InteriorElevation.Example;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace InteriorElevation.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// Converters for the geometry nested inside an element. It is static and readonly, so
        /// every write shares it, and Write puts the converter under test in front of it.
        /// </summary>
        private static readonly JsonConverter[] Geometry =
        {
            new GeometryElementJsonConverter(), new SolidJsonConverter(), new LineJsonConverter(),
            new CurveLoopJsonConverter(), new XYZJsonConverter(), new WallTypeJsonConverter()
        };

        private static JToken Write(object value, JsonConverter converter) => Json.Write(value, Geometry.Prepend(converter).ToArray());

        [Fact]
        public void RoomWritesTheShapeOfEachMode()
        {
            var doc = Model.Build();
            var view = doc.ActiveView;
            var room = new FilteredElementCollector(doc).OfType<Room>().Single();

            // With no mode flag, the room writes its area but no GeometryElement.
            var plain = Write(room, new RoomJsonConverter(view));
            Assert.Equal(120, (double)plain["Area"]);
            Assert.Null(plain["GeometryElement"]);
            // 1080 is the room's 120 of area times its height of 9, which matches the 12 by 10 by
            // 9 corners of the crop.
            Assert.Equal(1080, (double)Write(room, new RoomJsonConverter(view, withClosedShell: true))["GeometryElement"]["Solids"][0]["Volume"]);
            var solid = Write(room, new RoomJsonConverter(view, withSolid: true));
            Assert.Equal(1080, (double)solid["GeometryElement"]["Solids"][0]["Volume"]);
            // In solid mode the room also writes BoundingBoxView beside its geometry.
            Assert.NotNull(solid["BoundingBoxView"]);

            // The view plane lies on the room's east face: the loop is that face.
            var loop = Write(room, new RoomJsonConverter(view, withCutLoop: true))["GeometryElement"]["CurveLoops"].Single();
            // The east face at x = 12 has four corners, so its loop writes five vertices, with one
            // of them repeated.
            Assert.Equal(5, loop["Vertices"].Count());
            // Every vertex sits on the plane of the east face, at x = 12.
            Assert.All(loop["Vertices"], vertex => Assert.Equal(12, (double)vertex[0]));

            // Through the middle of the room, no face lies on the plane.
            view.Origin = new XYZ(6, 10, 0);
            // The plane at x = 6 is coplanar with no face, so no loop is written and
            // GeometryElement is left out, while BoundingBox is still written.
            var noFace = Write(room, new RoomJsonConverter(view, withCutLoop: true));
            Assert.Null(noFace["GeometryElement"]);
            Assert.NotNull(noFace["BoundingBox"]);
        }

        [Fact]
        public void ElementGeometryWritesWallsRoofsAndWhatItCantWrite()
        {
            var doc = Model.Build();
            // The converter is given the active view, and the wall writes its type together with
            // its geometry.
            var wall = Write(new FilteredElementCollector(doc).OfType<Wall>().First(), new GeometryJsonConverter(doc.ActiveView));
            // The layers add up to a thickness of 0.5.
            Assert.Equal(new[] { 0.05, 0.4, 0.05 }, wall["WallType"]["Layers"].Values<double>());
            // 45 is that thickness of 0.5 times the wall's length of 10 and height of 9.
            Assert.Equal(45, (double)wall["GeometryElement"]["Solids"][0]["Volume"]);
            // A box has 12 edges, and each one is written as a list of points.
            Assert.Equal(12, wall["GeometryElement"]["Solids"][0]["Edges"].Count());

            // A footprint roof of the sloped glazing type, whose geometry is a 4 by 4 by 1 box
            // sitting on top of the walls at z = 9.
            var glazing = doc.Add(new FootPrintRoof { Name = "Skylight", Category = new Category { Name = "Roofs" }, RoofType = new RoofType { FamilyName = "Sloped Glazing" }, Geometry = new GeometryElement { Model.Box(new XYZ(0, 0, 9), new XYZ(4, 4, 10)) } });
            // This converter has no view.
            var edges = Write(glazing, new GeometryJsonConverter())["GeometryElement"]["Solids"][0]["Edges"];
            Assert.Equal(12, edges.Count());
            // The first point of the first edge is the box's lowest corner.
            Assert.Equal(new[] { 0.0, 0, 9 }, edges[0][0].Values<double>());
            // A curve of any kind is written as its points.
            Assert.Equal(2, Json.Write(Line.CreateBound(new XYZ(0, 0, 0), new XYZ(1, 0, 0)), new CurveJsonConverter(), new XYZJsonConverter())["Curve"].Count());

            // A mesh, plus an instance that nests a box and a point.
            var geometry = new GeometryElement { new Mesh(), new GeometryInstance(new GeometryElement { Model.Box(new XYZ(0, 0, 0), new XYZ(1, 1, 1)), new Point() }) };
            var written = Write(geometry, new GeometryElementJsonConverter());
            // The box inside the instance is the only solid written.
            Assert.Single(written["Solids"]);
            // Each object that cannot be written adds one error, in the order it is met: the mesh
            // first, then the nested point.
            Assert.Equal(new[] { "Can't serialize Mesh", "Can't serialize geomObj Autodesk.Revit.DB.Point nested in a GeomtryInstance" }, written["Errors"].Values<string>());
        }
    }
}

/*
 * Checks what Serialization.To writes to a file: the dimensions of each view with the layer
 * distances of the wall they reference, a set of faces, and a view. It also checks that a curtain
 * wall's error goes to Serialization.errors. xUnit builds a new instance for each test, so each
 * test gets its own temporary file, which Dispose deletes.
 */
using Autodesk.Revit.DB;
using InteriorElevation.Example;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace InteriorElevation.Tests
{
    public class ExportTests : IDisposable
    {
        private readonly string _path = Path.GetTempFileName();

        public void Dispose() => File.Delete(_path);

        [Fact]
        public void DimensionOnAWallFaceWritesTheWallAndItsLayerDistances()
        {
            var doc = Model.Build();
            var wall = new FilteredElementCollector(doc).OfType<Wall>().First();
            // The wall's face towards the room.
            var face = wall.get_Geometry(new Options()).OfType<Solid>().Single().Faces.Cast<PlanarFace>().First(f => f.FaceNormal.X < 0);
            // Points the face's reference at the wall so the dimension can reach the wall through
            // it.
            face.Reference = new Reference(wall);
            var dimension = doc.Add(new Dimension { References = { face.Reference } });

            Serialization.To(_path, new List<KeyValuePair<View, IEnumerable<Dimension>>> { new(doc.ActiveView, new[] { dimension }) });

            // The path runs through the first view pair, then its dimensions (Value), then the
            // first dimension, then its first reference.
            var reference = JToken.Parse(File.ReadAllText(_path))[0]["Value"][0]["References"][0];
            Assert.Equal("East", (string)reference["Element"]["Name"]);
            // The layers 0.05, 0.4 and 0.05, summed inward from the face, give 0, -0.05, -0.45 and
            // -0.5, listed here in ascending order. Rounding to 9 places removes the error from
            // the floating-point sums.
            Assert.Equal(new[] { -0.5, -0.45, -0.05, 0 }, reference["LayerDistances"].Values<double>().Select(d => Math.Round(d, 9)));
        }

        [Fact]
        public void FilesHoldFacesAViewAndTheErrorsGoToErrors()
        {
            Serialization.To(_path, Model.Box(new XYZ(0, 0, 0), new XYZ(1, 1, 1)).Faces);
            // The unit box's first face points along -X.
            Assert.Equal(-1, (double)JToken.Parse(File.ReadAllText(_path))[0]["FaceNormal"]["X"]);

            var doc = Model.Build();
            Serialization.To(_path, doc.ActiveView);
            var view = JToken.Parse(File.ReadAllText(_path));
            Assert.Equal("Office - East", (string)view["Name"]);
            // A view is written without its Document.
            Assert.Null(view["Document"]);

            // A curtain wall's type has no compound structure to write.
            var curtain = doc.Add(new Wall { Name = "Curtain", Category = new Category { Name = "Walls" }, WallType = new WallType { Kind = WallKind.Curtain } });
            // The error list is static, so it is cleared first and the next assertion counts only
            // this write.
            Serialization.errors.Clear();
            Serialization.To(_path, curtain, new GeometryJsonConverter(), new WallTypeJsonConverter());
            Assert.Single(Serialization.errors);
            // The wall is still written even though its type failed.
            Assert.Equal("Curtain", (string)JToken.Parse(File.ReadAllText(_path))["Name"]);
        }
    }
}

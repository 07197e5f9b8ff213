/*
 * Checks the record that ViewJsonConverter writes for a view, and checks Util.SelectedElements. A
 * single converter instance serves every write in the first test. Its attempt count and its
 * originalCrop change between writes, so the order of writes matters.
 */
using Autodesk.Revit.DB;
using InteriorElevation.Example;
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace InteriorElevation.Tests
{
    public class ViewRecordTests
    {
        [Fact]
        public void RecordHoldsElementsAndRoomAndKeepsTheFirstCropAcrossAttempts()
        {
            var view = Model.Build().ActiveView;
            // One instance is kept for both writes, because attempt and originalCrop are taken
            // from it.
            var viewConverter = new ViewJsonConverter(true);
            JToken write() => Json.Write(view, viewConverter, new RoomJsonConverter(view), new GeometryJsonConverter(view),
                new GeometryElementJsonConverter(), new SolidJsonConverter(), new LineJsonConverter(),
                new CurveLoopJsonConverter(), new XYZJsonConverter(), new WallTypeJsonConverter());
            Serialization.errors.Clear();

            var first = write();
            Assert.Empty(Serialization.errors);
            Assert.Equal(0, (int)first["attempt"]);
            // The host model holds these three elements, in this order.
            Assert.Equal(new[] { "East", "North", "Floor" }, first["metadata"]["Elements"].Select(e => (string)e["Name"]));
            Assert.Equal("Office", (string)first["metadata"]["Room"]["Name"]);
            Assert.Equal(new[] { 24.0, 11, -1 }, first["metadata"]["CropBox"]["Min"].Values<double>());

            // Sets a loop of three points as the crop shape.
            view.GetCropRegionShapeManager().SetCropShape(Model.Loop(new XYZ(12, 0, 0), new XYZ(12, 0, 9), new XYZ(12, 10, 9)));
            var second = write();
            Assert.Equal(1, (int)second["attempt"]);
            // The second record carries the first record's crop as originalCrop, so the first crop
            // is kept across attempts.
            Assert.True(JToken.DeepEquals(first["metadata"]["CropShape"], second["originalCrop"]));
            // The three points of the loop are written as four vertices.
            Assert.Equal(4, second["metadata"]["CropShape"][0]["Vertices"].Count());
        }

        [Fact]
        public void LinkedElementsAreSelectedOnlyWithBoth()
        {
            var doc = Model.Build();
            doc.Add(new RevitLinkInstance { LinkDocument = Model.Build() });
            Assert.Equal(3, Util.SelectedElements(doc.ActiveView, HostOrLinked.Document).Count());
            // The linked copy of the model adds its three elements to the host's three, giving
            // six.
            Assert.Equal(6, Util.SelectedElements(doc.ActiveView, HostOrLinked.Both).Count());
        }
    }
}

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InteriorElevation.Example;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace InteriorElevation.Tests
{
    /// <summary>Starts the crop service's stand-in on a loopback port and points the setting at it.</summary>
    public class CropServerFixture : IAsyncLifetime
    {
        private WebApplication _server;
        public string Url { get; private set; }

        public async Task InitializeAsync()
        {
            // Port 0 lets the operating system choose a free port.
            _server = CropServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await _server.StartAsync();
            // The chosen port is only known once StartAsync has run, which is why Url is read
            // after it.
            Url = _server.Urls.First();
            // The environment variable belongs to the whole process.
            Environment.SetEnvironmentVariable(AiprenticeApi.BaseAddressSetting, Url);
            CropService.s_instance = null;
        }

        /// <summary>
        /// Stops the server after the last test of the class, because IClassFixture shares one
        /// fixture across all of them.
        /// </summary>
        public Task DisposeAsync() => _server.StopAsync();
    }

    public class CropServiceTests : IClassFixture<CropServerFixture>
    {
        /// <summary>
        /// A closed loop in single quotes, which Json.NET parses as JSON. Its three vertices come
        /// back unchanged.
        /// </summary>
        private const string Loop = "{'IsOpen':false,'Vertices':[[0,0,0],[0,1,0],[0,0,0]]}";
        private readonly CropServerFixture _server;

        public CropServiceTests(CropServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void QueryAnswersTheRoomLoopByStringAndTheCurrentCropByStream()
        {
            JToken crop = null;
            // The string record has an empty CropShape entry and a room loop, and the service
            // answers with the room's loop.
            var status = CropService.Instance.Query("v1", $"{{'metadata':{{'CropShape':[{{}}],'Room':{{'GeometryElement':{{'CurveLoops':[{Loop}]}}}}}}}}", ref crop);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.True(JToken.DeepEquals(JToken.Parse(Loop), crop));

            // The stream record carries the loop as its current crop. Its quotes are changed to
            // double quotes before it is encoded as UTF-8.
            var record = new MemoryStream(Encoding.UTF8.GetBytes($"{{'metadata':{{'CropShape':[{Loop}]}}}}".Replace('\'', '"')));
            status = CropService.Instance.Query("v1", record, ref crop);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.True(JToken.DeepEquals(JToken.Parse(Loop), crop));
        }

        [Fact]
        public void PatchMergesIntoThePutDocument()
        {
            JToken result = null;
            Assert.Equal(HttpStatusCode.OK, CropService.Instance.PutDocument("d1", "{'a':1,'b':{'c':2}}", ref result));
            Assert.Equal(1, (int)result["a"]);
            // Patch merges into the stored document: b keeps c = 2 and gains d = 3.
            Assert.Equal(HttpStatusCode.OK, CropService.Instance.Patch("d1", "{'b':{'d':3}}", ref result));
            Assert.True(JToken.DeepEquals(JToken.Parse("{'a':1,'b':{'c':2,'d':3}}"), result));
        }

        [Fact]
        public void FailingStatusGivesNull()
        {
            // Starting with a JSON null token, which is not a C# null, shows that the failing call
            // itself sets result to null.
            JToken result = JValue.CreateNull();
            // A document that was never put gives 404.
            Assert.Equal(HttpStatusCode.NotFound, CropService.Instance.Patch("unknown", "{}", ref result));
            Assert.Null(result);
            result = JValue.CreateNull();
            // A body that is not JSON gives 400.
            Assert.Equal(HttpStatusCode.BadRequest, CropService.Instance.Query("v1", "not json", ref result));
            Assert.Null(result);
        }

        [Fact]
        public async Task LoginUrlIsOnTheService()
        {
            // The login URL is the base address followed by /login.
            Assert.Equal(_server.Url + "/login", await CropService.Instance.GetLoginURL());
        }

        [Fact]
        public void CommandCropsTheViewToTheRoomLoopAndFailsWithTheStatus()
        {
            var doc = Model.Build();
            var app = new App();
            // OnStartup runs before the command, just as the host would run it.
            app.OnStartup(new UIControlledApplication());
            // Wraps the document in the UI objects that Revit passes to a command.
            var commandData = new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = new UIDocument { Document = doc } } };
            string message = null;
            Assert.Equal(Result.Succeeded, new CropViewCommand().Execute(commandData, ref message, new ElementSet()));
            var crop = doc.ActiveView.GetCropRegionShapeManager().GetCropShape().Single();
            // The crop is the room's east face at x = 12, spanning y from 0 to 10 and z from 0 to
            // 9, and is written as the start points of four curves.
            Assert.Equal(new[] { (12.0, 0.0, 0.0), (12, 0, 9), (12, 10, 9), (12, 10, 0) }, crop.Select(c => c.GetEndPoint(0)).Select(p => (p.X, p.Y, p.Z)));
            Assert.False(crop.IsOpen());

            // No room at its crop centre and no crop: the service has nothing to answer.
            doc.ActiveView = doc.Add(new ViewSection { Origin = new XYZ(100, 0, 0), ViewDirection = new XYZ(-1, 0, 0), CropBox = new BoundingBoxXYZ { Min = new XYZ(0, 0, 0), Max = new XYZ(1, 1, 0) } });
            Assert.Equal(Result.Failed, new CropViewCommand().Execute(commandData, ref message, new ElementSet()));
            // The command puts the service's status into its failure message.
            Assert.Contains("400", message);

            app.OnShutdown(new UIControlledApplication());
            // OnShutdown clears the cached service.
            Assert.Null(CropService.s_instance);
        }
    }
}

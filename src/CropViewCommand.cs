using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace InteriorElevation
{
    /// <summary>
    /// Crops the active view to the shape that the crop service computes from its view record.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CropViewCommand : IExternalCommand
    {
        // One converter per view (by UniqueId), so that attempt and originalCrop run across runs.
        private static readonly Dictionary<string, ViewJsonConverter> _viewConverters = new Dictionary<string, ViewJsonConverter>();

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var view = commandData.Application.ActiveUIDocument.Document.ActiveView;
            if (!_viewConverters.TryGetValue(view.UniqueId, out var viewConverter))
            {
                viewConverter = _viewConverters[view.UniqueId] = new ViewJsonConverter(true);
            }
            var record = new StringWriter();
            Serialization.To(record, view, new PlanDimensionContractResolver(), viewConverter,
                new RoomJsonConverter(view, withCutLoop: true), new GeometryJsonConverter(view),
                new GeometryElementJsonConverter(), new SolidJsonConverter(), new LineJsonConverter(),
                new CurveJsonConverter(), new PolyLineJsonConverter(), new CurveLoopJsonConverter(),
                new XYZJsonConverter(), new WallTypeJsonConverter());

            JToken crop = null;
            var status = CropService.Instance.Query(view.UniqueId, record.ToString(), ref crop);
            if (crop == null)
            {
                message = $"The crop service answered {(int)status} {status}";
                return Result.Failed;
            }
            // The answer is a loop as CurveLoopJsonConverter writes it: a closed one repeats its
            // first vertex last.
            var vertices = crop["Vertices"].Select(v => new XYZ((double)v[0], (double)v[1], (double)v[2])).ToList();
            var loop = new CurveLoop();
            for (int i = 1; i < vertices.Count; i++)
            {
                loop.Append(Line.CreateBound(vertices[i - 1], vertices[i]));
            }
            using (var transaction = new Transaction(view.Document, "Crop view"))
            {
                transaction.Start();
                view.GetCropRegionShapeManager().SetCropShape(loop);
                transaction.Commit();
            }
            return Result.Succeeded;
        }
    }
}

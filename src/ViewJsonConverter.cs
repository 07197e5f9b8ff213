/*
 * Turns a Revit view into a JSON record for output only, since reading throws. WriteJson gathers
 * the document identity, a write counter, the first crop shape seen, app-wide flags and a nested
 * metadata object with view properties, crop box corners in model coordinates, optionally the
 * elements inside the crop, and the room at the crop center. The instance keeps state between
 * writes: the counter grows by one each time, and the original crop is captured on the first write
 * and reused afterwards, so one instance reused across views reports the first view's crop.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Transactions;
using System.Drawing.Imaging;
using System.Diagnostics;
using Autodesk.Revit.DB.Architecture;
using System.Reflection;

namespace InteriorElevation
{
    public class ViewJsonConverter : JsonConverter
    {
        private bool _withElements;
        /// <summary>
        /// Post-incremented on each write, so the first record has attempt 0, the next 1, and so
        /// on.
        /// </summary>
        private int _attempt;
        /// <summary>
        /// Set on the first write and never reset for the life of the converter.
        /// </summary>
        private IList<CurveLoop> OriginalCrop;
        public ViewJsonConverter(bool withElements = false)
        {
            _withElements = withElements;
        }
        /// <summary>
        /// Matches View itself or a class whose direct base is View; a type two levels below View
        /// does not match.
        /// </summary>
        public override bool CanConvert(Type objectType) => objectType.Equals(typeof(View)) || objectType.BaseType.Equals(typeof(View));

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The converter is write-only; any attempt to deserialize a view through it fails.
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object viewObject, JsonSerializer serializer)
        {
            var view = viewObject as View;

            var document = view.Document;
            var application = document.Application;
            
            dynamic data = new ExpandoObject();
            data.document = document.DocumentGUID();
            data.id = view.UniqueId;
            data.viewId = view.Id.Value;
            data.auther = view.Document.ProjectInformation.Author;
            data.title = view.Title;
            data.attempt = _attempt++;
            // Only the first call fills this, so later writes keep the crop as it was then.
            if (OriginalCrop == null)
            {
                OriginalCrop = this.getCropShape(view);
            }
            
            

            data.originalCrop = OriginalCrop;
            data.hide_casework = App.HideCasework;
            data.consider_link = App.ConsiderLinkedElements;
            data.version = App.VersionString;
            dynamic metadata = new ExpandoObject();
            metadata.Name = view.Name;
            metadata.RevitVersion = new Dictionary<string, string>()
            {
                { "VersionName", application.VersionName },
                { "VersionNumber", application.VersionNumber },
                { "VersionSubNumber", application.SubVersionNumber },
                { "VersionBuild", application.VersionBuild },
            };

            // Get the path of the executing assembly
            string currentAssemblyPath = Assembly.GetExecutingAssembly().Location;

            // Get the file version info of the executing assembly
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(currentAssemblyPath);

            // Get the version of the addin
            string addinVersion = fileVersionInfo.FileVersion; 

            metadata.AddinVersion = addinVersion;
            // Discipline is read only when the view has one, and the key is absent otherwise.
            if (view.HasViewDiscipline())
            {
                metadata.Discipline = view.Discipline.ToString();
            }
            metadata.Type = view.GetType().ToString();
            if (view.Category != null)
            {
                metadata.CategoryName = view.Category.Name;
            }
            metadata.Scale = view.Scale;
            metadata.LevelId = view.LevelId.Value;
            metadata.GenLevel = view.GenLevel;
            metadata.ViewType = view.ViewType;
            metadata.UpDirection = view.UpDirection;
            metadata.ViewDirection = view.ViewDirection;
            metadata.CropBoxVisible = view.CropBoxVisible;
            metadata.CropBoxActive = view.CropBoxActive;
            // CropBox Min and Max are in the box's own coordinates; Transform.OfPoint maps them
            // into model coordinates.
            var cropBox = new Dictionary<string, XYZ>()
            {
                { "Min", view.CropBox.Transform.OfPoint(view.CropBox.Min) },
                { "Max", view.CropBox.Transform.OfPoint(view.CropBox.Max) }
            };
            metadata.CropBox = cropBox;
            // The current crop shape, which differs from originalCrop if the crop changed after
            // the first write.
            metadata.CropShape = this.getCropShape(view);

            if (this._withElements)
            {
                //get elements within crop
                var elements = Util.SelectedElements(view, App.ConsiderLinkedElements ? HostOrLinked.Both : HostOrLinked.Document);
                metadata.Elements = elements.ToList();
            }
            // Midpoint of the corners: Min (0,0,0) and Max (10,4,2) give (5,2,1). It is then
            // projected onto the plane through the view origin normal to the view direction before
            // the room lookup.
            var center = (cropBox["Max"] + cropBox["Min"]) / 2.0;
            center = Util.ProjectOnto(Plane.CreateByNormalAndOrigin(view.ViewDirection, view.Origin), center);
            var room = Util.GetRoomAtPoint(center, view);
            // When no room is found, the Room key is left out of the metadata.
            if(room != null)
            {
                metadata.Room = room;
            }
            data.metadata = metadata;
            // No type names in the record. The serializer gets its setting back after it.
            Serialization.WriteWithoutTypeNames(writer, data, serializer);
        }

        private IList<CurveLoop> getCropShape(View view)
        {
            return  view.GetCropRegionShapeManager().GetCropShape();
        }

        private IList<Room> getRooms(View view)
        {
            // Scoping the collector to the view id limits it to rooms visible in that view.
            FilteredElementCollector roomFilter = new FilteredElementCollector(view.Document, view.Id);
            roomFilter.WherePasses(new RoomFilter());

            return roomFilter.Cast<Room>().ToList();
        }
    }
}

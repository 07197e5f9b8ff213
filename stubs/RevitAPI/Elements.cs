// Stand-in for Revit's API (Autodesk.Revit.DB model and elements): only the members that
// InteriorElevation calls, and settable properties so that a model can be built with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        internal readonly List<Element> Elements = new List<Element>();
        public Application Application { get; set; } = new Application();
        public ProjectInfo ProjectInformation { get; set; } = new ProjectInfo();
        public Guid CreationGUID { get; set; } = Guid.NewGuid();
        public View ActiveView { get; set; }

        /// <summary>Puts the element into this document, giving it its ids.</summary>
        public T Add<T>(T element) where T : Element
        {
            Elements.Add(element);
            element.Document = this;
            element.Id = new ElementId(Elements.Count);
            element.UniqueId = $"{CreationGUID}-{Elements.Count:x8}";
            return element;
        }

        public Element GetElement(ElementId id) => Elements.Find(e => e.Id.Value == id.Value);
        public Element GetElement(Reference reference) => GetElement(reference.ElementId);
    }

    public class ProjectInfo
    {
        public string Author { get; set; }
    }

    public class ElementId
    {
        public ElementId(long value) { Value = value; }
        public long Value { get; }
    }

    public class Category
    {
        public string Name { get; set; }
    }

    public class Element
    {
        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; }
        public string UniqueId { get; internal set; }
        public string Name { get; set; }
        public Category Category { get; set; }
        public ElementId LevelId { get; set; } = new ElementId(-1);
        public Location Location { get; set; }
        public GeometryElement Geometry { private get; set; }
        public BoundingBoxXYZ BoundingBox { private get; set; }
        /// <summary>
        /// Options are ignored here, so the same geometry comes back whatever view or visibility
        /// setting is asked for, unlike Revit, which honours them; get_BoundingBox likewise ignores
        /// its view.
        /// </summary>
        public GeometryElement get_Geometry(Options options) => Geometry;
        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;
        /// <summary>
        /// Matches only faces of top-level solids whose Reference is the very same object, so edges
        /// and nested geometry are never found, whereas Revit resolves whatever geometry a
        /// reference names.
        /// </summary>
        public GeometryObject GetGeometryObjectFromReference(Reference reference) =>
            Geometry?.OfType<Solid>().SelectMany(s => s.Faces).FirstOrDefault(f => f.Reference == reference);
    }

    public class ElementType : Element
    {
        public string FamilyName { get; set; }
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
    }

    public class ReferenceArray : List<Reference> { }

    public class ElementSet { }

    public class Location { }

    public class LocationCurve : Location
    {
        public Curve Curve { get; set; }
    }

    public class Level : Element { }

    public enum ViewType { Elevation = 3 }

    public enum ViewDiscipline { Architectural = 1 }

    public class View : Element
    {
        private readonly ViewCropRegionShapeManager _cropManager = new ViewCropRegionShapeManager();
        public string Title { get; set; }
        public ViewDiscipline Discipline { get; set; }
        public bool HasViewDiscipline() => Discipline != 0;
        public int Scale { get; set; }
        public Level GenLevel { get; set; }
        public ViewType ViewType { get; set; }
        public XYZ Origin { get; set; }
        public XYZ ViewDirection { get; set; }
        public XYZ UpDirection { get; set; }
        public bool CropBoxActive { get; set; }
        public bool CropBoxVisible { get; set; }
        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();
        public ViewCropRegionShapeManager GetCropRegionShapeManager() => _cropManager;
    }

    public class ViewSection : View { }

    public class ViewCropRegionShapeManager
    {
        private List<CurveLoop> _shape = new List<CurveLoop>();
        public IList<CurveLoop> GetCropShape() => _shape.ToList();
        /// <summary>
        /// Takes any loop without checks, whereas Revit throws for a boundary that is not closed or
        /// not valid for the view.
        /// </summary>
        public void SetCropShape(CurveLoop boundary) => _shape = new List<CurveLoop> { boundary };
    }

    public enum WallKind { Basic = 0, Curtain = 1 }

    public class CompoundStructure
    {
        public List<double> LayerWidths { private get; set; } = new List<double>();
        public int LayerCount => LayerWidths.Count;
        public double GetLayerWidth(int layerIndex) => LayerWidths[layerIndex];
    }

    public class WallType : ElementType
    {
        public WallKind Kind { get; set; }
        public double Width { get; set; }
        public CompoundStructure CompoundStructure { private get; set; }
        public CompoundStructure GetCompoundStructure() => CompoundStructure;
    }

    public class Wall : Element
    {
        public WallType WallType { get; set; }
        public bool Flipped { get; set; }
    }

    public class Floor : Element { }

    public class Ceiling : Element { }

    public class SlabEdge : Element { }

    public class RoofType : ElementType { }

    public class RoofBase : Element
    {
        public RoofType RoofType { get; set; }
    }

    public class ExtrusionRoof : RoofBase { }

    public class FootPrintRoof : RoofBase { }

    public class FamilyInstance : Element { }

    public class Dimension : Element
    {
        public ReferenceArray References { get; set; } = new ReferenceArray();
    }

    public class RevitLinkInstance : Element
    {
        public Document LinkDocument { private get; set; }
        public Document GetLinkDocument() => LinkDocument;
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    /// <summary>Runs over the document's elements, with no visibility rules.</summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;
        public FilteredElementCollector(Document document) { _elements = document.Elements; }
        /// <summary>
        /// The view id is dropped, so every element of the document is collected, not only those
        /// the view shows.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document) { }
        public FilteredElementCollector(Document hostDocument, ElementId viewId, ElementId linkId)
            : this(((RevitLinkInstance)hostDocument.GetElement(linkId)).GetLinkDocument()) { }
        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            _elements = _elements.Where(filter.PassesFilter);
            return this;
        }
        public FilteredElementCollector OfClass(Type type)
        {
            _elements = _elements.Where(type.IsInstanceOfType);
            return this;
        }
        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Gives the room's solid that the model holds in its closed shell.</summary>
    public class SpatialElementGeometryCalculator
    {
        public SpatialElementGeometryCalculator(Document document) { }
        public SpatialElementGeometryResults CalculateSpatialElementGeometry(Architecture.Room room) =>
            new SpatialElementGeometryResults(room.ClosedShell.OfType<Solid>().First());
    }

    public class SpatialElementGeometryResults
    {
        private readonly Solid _solid;
        internal SpatialElementGeometryResults(Solid solid) { _solid = solid; }
        public Solid GetGeometry() => _solid;
    }

    public enum TransactionStatus { Started = 1, Committed = 3 }

    public class Transaction : IDisposable
    {
        public Transaction(Document document, string name) { }
        /// <summary>
        /// Start and Commit change nothing and report fixed statuses, and Dispose rolls nothing
        /// back; Revit's transactions can fail to start or commit, and they undo uncommitted
        /// changes on dispose.
        /// </summary>
        public TransactionStatus Start() => TransactionStatus.Started;
        public TransactionStatus Commit() => TransactionStatus.Committed;
        public void Dispose() { }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : Element
    {
        public string Number { get; set; }
        public double Perimeter { get; set; }
        public double Area { get; set; }
        public GeometryElement ClosedShell { get; set; }

        /// <summary>Inside the room's bounding box, its faces included.</summary>
        public bool IsPointInRoom(XYZ point)
        {
            var box = get_BoundingBox(null);
            return point.X > box.Min.X - 1e-9 && point.Y > box.Min.Y - 1e-9 && point.Z > box.Min.Z - 1e-9
                && point.X < box.Max.X + 1e-9 && point.Y < box.Max.Y + 1e-9 && point.Z < box.Max.Z + 1e-9;
        }
    }

    public class RoomFilter : ElementFilter
    {
        public override bool PassesFilter(Element element) => element is Room;
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string VersionName { get; set; }
        public string VersionNumber { get; set; }
        public string SubVersionNumber { get; set; }
        public string VersionBuild { get; set; }
    }
}

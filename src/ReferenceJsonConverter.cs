/*
 * Serializes a Revit Reference as the element it points to, and falls back to writing that plain
 * element at each step where wall data cannot be built. When the reference is to a planar face of
 * a wall with a location curve, it steps across the wall's compound layers from one side and
 * records how far each layer boundary lies from that face. The document comes from the constructor
 * and is kept in a static field that every instance reads.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace InteriorElevation
{
    /// <summary>
    /// Writes the element a Reference resolves to. For a wall with a location curve and a planar
    /// face, it writes the wall beside the signed distances from that face to each layer boundary.
    /// </summary>
    public class ReferenceJsonConverter : JsonConverter
    {
        static Document _doc;
        public ReferenceJsonConverter(Document doc) : base()
        {
            _doc = doc;
        }
        public override bool CanConvert(Type objectType)
        {
            return objectType.Equals(typeof(Reference));
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var reference = value as Reference;
            var element = _doc.GetElement(reference);
            var wall = element as Wall;
            if (wall == null)
            {
                serializer.Serialize(writer, element);
                return;
            }
            // Without a location curve the wall has no direction to measure along, so it is
            // written as is.
            if (!(wall.Location is LocationCurve locationCurve))
            {
                serializer.Serialize(writer, wall);
                return;
            }
            // A null result or a non-planar face leaves nothing to measure against, so both cases
            // write only the element.
            var geometryObject = Util.GetFaceFromReference(_doc, reference);
            if (geometryObject == null)
            {
                serializer.Serialize(writer, element);
                return;
            }
            if (!(geometryObject is PlanarFace face))
            {
                serializer.Serialize(writer, wall);
                return;
            }

            var locationStart = locationCurve.Curve.GetEndPoint(0);
            var locationEnd = locationCurve.Curve.GetEndPoint(1);

            var halfWidth = 0.5 * wall.WallType.Width;
            XYZ faceVector = (locationEnd - locationStart).Normalize();
            // The normal is horizontal and perpendicular to the location line: for a wall running
            // along +X, BasisZ cross X gives +Y, which becomes -Y when the wall is flipped.
            XYZ normal = XYZ.BasisZ.CrossProduct(faceVector).Normalize();
            if (wall.Flipped)
            {
                normal = -normal;
            }
            // Steps back half the type width from the location start, so a wall type 0.5 wide puts
            // the origin 0.25 behind the start point along the normal.
            XYZ origin = locationStart - normal * halfWidth;
            double signedDistance = Util.SignedDistanceTo(face, origin);
            // The origin's distance comes first and each layer adds one more, so the list holds
            // LayerCount + 1 values.
            var layerDistances = new List<double>() { signedDistance };

            var wallStructure = wall.WallType.GetCompoundStructure();
            var cur = origin;
            for (int i = 0; i < wallStructure.LayerCount; i++)
            {
                var layerWidth = wallStructure.GetLayerWidth(i);
                // The point moves by each layer width in turn, so widths 0.1, 0.3 and 0.1 put it
                // at offsets 0.1, 0.4 and 0.5 from the origin.
                cur = cur + normal * layerWidth;
                signedDistance = Util.SignedDistanceTo(face, cur);
                layerDistances.Add(signedDistance);
            }
            dynamic json = new ExpandoObject();
            json.Element = wall;
            json.LayerDistances = layerDistances;
            serializer.Serialize(writer, json);
        }
    }
}

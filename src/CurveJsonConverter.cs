using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;

namespace InteriorElevation
{
    public class CurveJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Exact type match only, so a Line or other derived curve type never selects this
            // converter through CanConvert.
            return objectType.Equals(typeof(Curve));
        }

        public override object? ReadJson(JsonReader reader,
          Type objectType, object? existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer,
          object? value, JsonSerializer serializer)
        {
            var curve = value as Curve;
            dynamic c = new System.Dynamic.ExpandoObject();
            // Any curve becomes points along it under the key "Curve", not its exact definition.
            c.Curve = curve.Tessellate(); // List of xyz = polyline
            // Clears type names for this and all later writes through the same serializer.
            serializer.TypeNameHandling = TypeNameHandling.None;
            serializer.Serialize(writer, c);
        }
    }
}

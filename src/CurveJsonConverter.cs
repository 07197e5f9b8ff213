using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;

namespace InteriorElevation
{
    public class CurveJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Any curve type: a curve's runtime type is always a subclass of the abstract Curve.
            return typeof(Curve).IsAssignableFrom(objectType);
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
            // Clears type names for this write; the serializer gets its setting back after it.
            Serialization.WriteWithoutTypeNames(writer, c, serializer);
        }
    }
}

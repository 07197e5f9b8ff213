/*
 * Writes a Revit Line as a JSON object whose Curve property lists its tessellated points; reading
 * throws NotSupportedException.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;

namespace InteriorElevation
{
    public class LineJsonConverter : JsonConverter<Line>
    {
        public override Line ReadJson(JsonReader reader, Type objectType, Line existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, Line line, JsonSerializer serializer)
        {
            dynamic l = new System.Dynamic.ExpandoObject();
            l.Curve = line.Tessellate(); // List of xyz = polyline
            // Output has the same shape as the general curve converter's, so lines and other
            // curves produce matching JSON.
            Serialization.WriteWithoutTypeNames(writer, l, serializer);
        }
    }
}

/*
 * Writes a Revit PolyLine as a JSON object whose PolyLine property holds its coordinates; reading
 * throws NotSupportedException.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;

namespace InteriorElevation
{
    public class PolyLineJsonConverter : JsonConverter<PolyLine>
    {
        public override PolyLine ReadJson(JsonReader reader, Type objectType, PolyLine existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, PolyLine polyLine, JsonSerializer serializer)
        {
            dynamic pl = new System.Dynamic.ExpandoObject();
            pl.PolyLine = polyLine.GetCoordinates();
            // Unlike the line and curve converters, this uses the serializer's own settings, so
            // type-name handling stays in effect.
            serializer.Serialize(writer, pl);
        }
    }
}

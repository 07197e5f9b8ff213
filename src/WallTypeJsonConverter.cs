using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;

namespace InteriorElevation
{
    /// <summary>
    /// Claims WallType objects only. Reading is not supported.
    /// </summary>
    public class WallTypeJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.Equals(typeof(WallType));
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var wallType = value as WallType;
            var cs = wallType.GetCompoundStructure();
            int numLayers = cs.LayerCount;
        }
    }
}

/*
 * Writes a Revit WallType as a flat object with its id, name, kind, total width and the width of
 * each compound layer, in place of the default contract. Type names are turned off for that
 * object. Reading is not supported.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace InteriorElevation
{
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
            dynamic json = new ExpandoObject();
            // Writes the numeric value of the element id, and the kind by its enum name.
            json.Id = wallType.Id.Value;
            json.Name = wallType.Name;
            json.Kind = wallType.Kind.ToString();
            json.Width = wallType.Width;
            // The widths of the compound structure's layers, in order.
            var layers = new List<double>();
            for (int i = 0; i < numLayers; i++)
            {
                layers.Add(cs.GetLayerWidth(i));
            }
            json.Layers = layers;
            Serialization.WriteWithoutTypeNames(writer, json, serializer);
        }
    }
}

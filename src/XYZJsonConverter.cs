using Autodesk.Revit.DB;

using Newtonsoft.Json;

using System;

namespace InteriorElevation
{
    /// <summary>
    /// Writes a Revit XYZ as a three-number JSON array in X, Y, Z order. Reading throws.
    /// </summary>
    public class XYZJsonConverter : JsonConverter<XYZ>
    {
        public override XYZ ReadJson(
            JsonReader reader,
            Type objectType, XYZ existingValue,
            bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
        public override void WriteJson(
            JsonWriter writer, XYZ value,
            JsonSerializer serializer)
        {
            // For example, a point with X = 1, Y = 2 and Z = 3 is written as [1.0, 2.0, 3.0].
            double[] xyz = [value.X, value.Y, value.Z];

            Serialization.WriteWithoutTypeNames(writer, xyz, serializer);
        }
    }
}

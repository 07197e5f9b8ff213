/*
 * Writes a Revit CurveLoop to JSON as an object holding its IsOpen flag and one flat vertex list.
 * Each curve in the loop is tessellated in turn, and the points are chained so that the joints
 * between curves are not duplicated. Reading is not supported.
 */
using Autodesk.Revit.DB;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace InteriorElevation
{
    public class CurveLoopJsonConverter : JsonConverter<CurveLoop>
    {
        public override CurveLoop ReadJson(
            JsonReader reader,
            Type objectType, CurveLoop existingValue,
            bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
        public override void WriteJson(
            JsonWriter writer, CurveLoop curveLoop,
            JsonSerializer serializer)
        {
            // Vertices are kept in loop order. For example, lines A-B and B-C give [A, B] and then
            // [B, C], which merge to [A, B, C].
            List<XYZ> vertices = [];
            
            foreach (Curve c in curveLoop)
            {
                var ps = c.Tessellate();
                
                //  skip the first point, it repeats the previous curve's last one
                if (vertices.Count > 0)
                {
                    vertices.AddRange(ps.Skip(1));
                }
                else
                {
                    vertices.AddRange(ps);
                }
            }

            dynamic s = new ExpandoObject();
            // For a closed loop, the last curve ends where the first one starts, so the final
            // vertex repeats the first one. The IsOpen flag lets a reader detect this.
            s.IsOpen = curveLoop.IsOpen();
            s.Vertices = vertices;
            Serialization.WriteWithoutTypeNames(writer, s, serializer);
        }
    }
}

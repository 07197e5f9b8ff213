/*
 * Writes selected Revit element types as JSON objects holding id, name, type name, category, level
 * and geometry; reading is not supported. WriteJson builds an ExpandoObject, picks a geometry
 * source by exact element type, and hands it to the serializer. The view given to the constructor,
 * possibly null, goes into the geometry options on every write.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

using Newtonsoft.Json;

using Autodesk.Revit.DB;

namespace InteriorElevation
{
  /// <summary>
  /// Serializer for Revit's complex geometry data.
  /// </summary>
  public class GeometryJsonConverter : JsonConverter
  {
    View _view;
    /// <summary>
    /// Overwritten by each WriteJson call, so this state is shared across writes on one converter
    /// instance.
    /// </summary>
    Type _type;
    private static readonly Type[] _types = new[]
    {
      typeof(Wall),
      typeof(Floor),
      typeof(Ceiling),
      typeof(SlabEdge),
      typeof(RoofBase),
      typeof(ExtrusionRoof),
      typeof(FootPrintRoof),
      typeof(FamilyInstance)
    };
    public GeometryJsonConverter(View view = null)
    {
      _view = view;
    }

    public override bool CanConvert(Type objectType)
    {
      // Matching is by exact type equality, so a subclass of a listed type is not converted.
      return _types.Any(t => t == objectType);
    }

    public override bool CanRead
    {
      // With CanRead false, Json.NET never calls ReadJson for deserialization, and a direct call
      // throws.
      get { return false; }
    }

    public override object ReadJson(JsonReader reader, Type objectType,
      object existingValue, JsonSerializer serializer)
    {
      throw new NotSupportedException();
    }

    public override void WriteJson(JsonWriter writer, object value,
      JsonSerializer serializer)
    {
      Element e = value as Element;
      Options op = new Options();
      op.View = _view;
      // Uses the same exact-equality rule as CanConvert, so _type is non-null for any value that
      // CanConvert accepted.
      _type = Array.Find(_types, type => type == value.GetType());
      dynamic json = new ExpandoObject();
      json.Id = e.Id.Value;
      json.Name = e.Name;
      json.Type = _type.ToString();
      json.CategoryName = e.Category.Name;
      json.LevelId = e.LevelId.Value;
      if (_type == typeof(Wall))
      {
        var wall = value as Wall;
        json.WallType = wall.WallType;
        if (wall.WallType.Kind == WallKind.Curtain)
        {
          op.IncludeNonVisibleObjects = true;
        }
        json.GeometryElement = wall.get_Geometry(op);
      }
      else if (_type == typeof(FootPrintRoof) || _type == typeof(ExtrusionRoof) ||
        _type == typeof(RoofBase))
      {
        json.RoofType = (value as RoofBase).RoofType.FamilyName;
        if ((value as RoofBase).RoofType.FamilyName == "Sloped Glazing")
        {
          // For sloped glazing, the geometry becomes the nested shape {Solids: [{Edges: [...]}]}
          // built from the roof's edges rather than from get_Geometry.
          var edges = Util.EdgesOfRoof(value as RoofBase);
          dynamic Edges = new ExpandoObject();
          Edges.Edges = edges.ToList();

          dynamic Solids = new ExpandoObject();
          Solids.Solids = new List<ExpandoObject>() { Edges };
          json.GeometryElement = Solids;
        }
        else
        {
          json.GeometryElement = e.get_Geometry(op);
        }
      }
      else
      {
        json.GeometryElement = e.get_Geometry(op);
      }

      // Type names are turned off on the shared serializer before writing, so no "$type" entries
      // appear in this output. The setting is restored for later writes that use the same
      // serializer.
      Serialization.WriteWithoutTypeNames(writer, json, serializer);
    }
  }
}

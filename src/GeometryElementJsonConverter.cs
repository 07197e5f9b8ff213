/*
 * Writes a Revit GeometryElement as a single JSON object whose properties group its geometry by
 * kind, and never reads one back. WriteJson walks the element's top-level objects and sorts
 * solids, curves, points and polylines into lists. It expands each GeometryInstance one level
 * through its instance geometry, keeping only the solids and curves found there. Anything it
 * cannot place becomes a message in an error list rather than an exception. The lists are then
 * gathered on an ExpandoObject and handed to the shared Serialization helper.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace InteriorElevation
{
    public class GeometryElementJsonConverter : JsonConverter<GeometryElement?>
    {
        public override GeometryElement? ReadJson(JsonReader reader, Type objectType, GeometryElement? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Reading is not supported, so any deserialization that reaches this converter throws;
            // the converter only produces output.
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, GeometryElement? geometryElement, JsonSerializer serializer)
        {
            var solids = new List<Solid>();
            var meshes = new List<Mesh>();
            var geometryInstances = new List<GeometryInstance>();
            var curves = new List<Curve>();
            var points = new List<Autodesk.Revit.DB.Point>();
            var polyLines = new List<PolyLine>();
            var errors = new List<string>();
            var profiles = new List<Profile>();
            foreach (GeometryObject geomObj in geometryElement)
            {
                if (geomObj is Solid)
                {
                    var solid = geomObj as Solid;
                    // Solids with no faces or no edges are dropped without an error entry; for
                    // example, a solid reporting 0 faces and 0 edges is skipped silently.
                    if (solid.Faces.Size != 0 && solid.Edges.Size != 0)
                    {
                        solids.Add(solid);
                    }
                }
                else if (geomObj is Mesh)
                {
                    // A Mesh is recorded as an error message instead of being kept.
                    errors.Add("Can't serialize Mesh");
                }
                else if (geomObj is Curve)
                {
                    curves.Add(geomObj as Curve);
                }
                else if (geomObj is Autodesk.Revit.DB.Point)
                {
                    points.Add(geomObj as Autodesk.Revit.DB.Point);
                }
                else if (geomObj is PolyLine)
                {
                    polyLines.Add(geomObj as PolyLine);
                }
                else if (geomObj is GeometryInstance)
                {
                    // GetInstanceGeometry gives the symbol's geometry placed by the instance
                    // transform; a null result adds nothing, not even an error.
                    var instGeom = (geomObj as GeometryInstance).GetInstanceGeometry();
                    if (instGeom != null)
                    {
                        foreach (GeometryObject instGeomObj in instGeom)
                        {
                            if (instGeomObj is Solid)
                            {
                                var instSolid = instGeomObj as Solid;
                                if (instSolid.Faces.Size != 0 && instSolid.Edges.Size != 0)
                                {
                                    solids.Add(instSolid);
                                }
                            }
                            else if (instGeomObj is Curve)
                            {
                                curves.Add(instGeomObj as Curve);
                            }
                            else if (instGeomObj is GeometryInstance)
                            {
                                // Only one level of nesting is expanded, so a GeometryInstance
                                // inside an instance is reported rather than walked.
                                errors.Add($"Can't serialize GeometryInstance {instGeomObj} nested in a GeomtryInstance");
                            }
                            else
                            {
                                // Points and polylines found inside an instance end up here as
                                // errors, unlike at the top level.
                                errors.Add($"Can't serialize geomObj {instGeomObj} nested in a GeomtryInstance");
                            }
                        }
                    }
                }
                else if (geomObj is Profile)
                {
                    errors.Add($"Can't serialize Profile {geomObj}");
                }
                else
                {
                    errors.Add($"Can't serialize geomObj {geomObj} Type: {geomObj.GetType()}");
                }
            }
            // Each property is set only when its list is non-empty, so an element with nothing to
            // write serializes as an empty object, and a missing key means zero items of that
            // kind.
            dynamic jsonObj = new System.Dynamic.ExpandoObject();
            if (solids.Count > 0) jsonObj.Solids = solids;
            if (meshes.Count > 0) jsonObj.Meshes = meshes;
            if (geometryInstances.Count > 0) jsonObj.GeometryInstances = geometryInstances;
            if (curves.Count > 0) jsonObj.Curves = curves;
            if (points.Count > 0) jsonObj.Points = points;
            if (polyLines.Count > 0) jsonObj.PolyLines = polyLines;
            if (profiles.Count > 0) jsonObj.Profiles = profiles;
            if (errors.Count > 0) jsonObj.Errors = errors;

            // Keeps type-name metadata out of this object's output. The serializer gets its setting
            // back after it.
            Serialization.WriteWithoutTypeNames(writer, jsonObj, serializer);
        }
    }
}

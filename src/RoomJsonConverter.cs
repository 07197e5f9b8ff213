/*
 * Writes a Revit Room to JSON with its id, name, number, perimeter and area, plus optional
 * geometry chosen by the constructor flags. The closed-shell flag takes precedence. Otherwise,
 * either the room's computed spatial solid is written, or the outline where that solid is cut by
 * the view plane. The view supplies the view-specific bounding box, the document for the geometry
 * calculation and the cutting plane. Reading is not supported.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace InteriorElevation
{
    public class RoomJsonConverter : JsonConverter<Room>
    {
        private const string ROOM_TYPE = "Autodesk.Revit.DB.Architecture.Room";

        /// <summary>
        /// This view must be non-null whenever the solid or cut-loop flag is set, because its
        /// Document, ViewDirection and Origin are read.
        /// </summary>
        private View _view;
        private bool _with_solid;
        private bool _with_cut_loop;
        private bool _with_closed_shell;

        public RoomJsonConverter(
            View view, bool withSolid = false,
            bool withCutLoop = false, bool withClosedShell = false)
        {
            _view = view;
            _with_solid = withSolid;
            _with_cut_loop = withCutLoop;
            _with_closed_shell = withClosedShell;
        }

        public override Room ReadJson(
            JsonReader reader,
            Type objectType, Room existingValue,
            bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Write Room class to JSON
        /// Properties and Values Example
        /// </summary>
        public override void WriteJson(
            JsonWriter writer, Room room,
            JsonSerializer serializer)
        {
            dynamic r = new ExpandoObject();

            //  Properties and Values Example
            r.Id = room.Id.Value;
            // The constant type tag lets consumers of the JSON recognise room objects.
            r.Type = ROOM_TYPE;
            r.Name = room.Name;
            r.Number = room.Number;
            r.Perimeter = room.Perimeter;
            r.Area = room.Area;

            //  get its external boundary
            if (_with_closed_shell)
            {
                // When the closed-shell flag is set, the solid and cut-loop flags are ignored.
                r.GeometryElement = room.ClosedShell;

            }
            else if (_with_solid || _with_cut_loop)
            {
                // Passing the view gives the box as seen in that view, while null gives the
                // model-space box.
                r.BoundingBoxView = room.get_BoundingBox(_view);
                r.BoundingBox = room.get_BoundingBox(null);
                SpatialElementGeometryCalculator calculator = new(_view.Document);
                var solid = calculator.CalculateSpatialElementGeometry(room).GetGeometry();
                var solids = new List<Solid> { solid };

                // If both the solid and cut-loop flags are set, the cut loop is written instead of
                // the solid.
                if (_with_cut_loop == false)
                {
                    //  Solid
                    dynamic s = new ExpandoObject();
                    s.Solids = solids;
                    r.GeometryElement = s;
                }
                else
                {
                    // The plane passes through the view origin, facing along the view direction.
                    Plane plane = Plane.CreateByNormalAndOrigin(
                        _view.ViewDirection, _view.Origin);
                    Solid cutSolid = BooleanOperationsUtils.CutWithHalfSpace(
                        solid, plane);
                    
                    //  find the face need
                    PlanarFace? planarFace = null;
                    foreach (var face in cutSolid.Faces)
                    {
                        // The face lying on the cutting plane has an outward normal opposite to
                        // the plane normal. Its origin must also lie within 1e-6 of the plane,
                        // which rules out parallel faces elsewhere on the solid.
                        if (face is PlanarFace f &&
                            f.FaceNormal.IsAlmostEqualTo(
                                plane.Normal.Negate()) &&
                            Math.Abs(
                                Util.SignedDistanceTo(
                                    plane, f.Origin)) < 1e-6)
                        {
                            planarFace = f;
                            break;
                        }
                    }

                    // If no matching face is found, the room is written without a GeometryElement
                    // property.
                    if (planarFace != null)
                    {
                        // Only the first loop is kept, so any further loops on the face are
                        // dropped.
                        var curveLoop = planarFace.GetEdgesAsCurveLoops().First();
                        dynamic s = new ExpandoObject();
                        s.CurveLoops = new List<CurveLoop> { curveLoop };
                        r.GeometryElement = s;
                    }
                }
            }

            // Turns off type names while the room is written, so its output carries no $type
            // entries.
            Serialization.WriteWithoutTypeNames(writer, r, serializer);
        }
    }
}

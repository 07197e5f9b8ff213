using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InteriorElevation
{
    /// <summary>
    /// Leaves out members of type Document, which lead back into the whole model, so that a view,
    /// a dimension or an element written by reflection ends.
    /// </summary>
    public class PlanDimensionContractResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            return base.CreateProperties(type, memberSerialization)
                .Where(property => !typeof(Document).IsAssignableFrom(property.PropertyType))
                .ToList();
        }
    }
}

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using Xunit;

// Serialization.errors and the crop service's setting are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InteriorElevation.Tests
{
    internal static class Json
    {
        /// <summary>Writes the value as the add-in does, and reads the JSON back.</summary>
        public static JToken Write(object value, params JsonConverter[] converters)
        {
            var writer = new StringWriter();
            Serialization.To(writer, value, new PlanDimensionContractResolver(), converters);
            return JToken.Parse(writer.ToString());
        }
    }
}

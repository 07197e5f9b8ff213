/*
 * Writes Revit faces, views, dimensions and general data to JSON, with a Newtonsoft serializer
 * built for each call. Most overloads install the PlanDimensionContractResolver, type names on
 * objects and the RecordError handler. Custom converters call WriteWithoutTypeNames so that the
 * objects they build carry no $type entry. Errors from any serializer that has RecordError
 * attached go into the shared static errors list, which gathers messages across calls.
 */
using Autodesk.Revit.DB;
using Microsoft.VisualBasic.FileIO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace InteriorElevation
{
    public class Serialization
    {
        /// <summary>
        /// Shared by every call that attaches RecordError, so messages from earlier runs stay in
        /// it.
        /// </summary>
        public static List<string> errors = new List<string>();

        /// <summary>
        /// Records an error in errors and marks it handled, so serialization continues past it.
        /// The handler runs again for each parent as the error bubbles up. Recording only where
        /// CurrentObject is the original object logs each error once.
        /// </summary>
        private static void RecordError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args)
        {
            if (args.CurrentObject == args.ErrorContext.OriginalObject)
            {
                errors.Add(args.ErrorContext.Error.Message);
            }
            args.ErrorContext.Handled = true;
        }

        /// <summary>
        /// Writes the value with type names turned off; the serializer gets its setting back after it.
        /// </summary>
        internal static void WriteWithoutTypeNames(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The serializer belongs to the caller and keeps writing the rest of the graph
            // afterwards, so its setting is saved here and restored after the write.
            var typeNameHandling = serializer.TypeNameHandling;
            serializer.TypeNameHandling = TypeNameHandling.None;
            serializer.Serialize(writer, value);
            serializer.TypeNameHandling = typeNameHandling;
        }

        /// <summary>
        /// A plain serializer with no resolver, converters or error handler, so any exception goes
        /// to the caller; the using block still closes the file.
        /// </summary>
        public static void To(string outputPath, IEnumerable<Face> faces)
        {
            using (StreamWriter file = File.CreateText(outputPath))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(file, faces);
            }
        }
        public static void To(string outputPath, View view)
        {
            using (StreamWriter file = File.CreateText(outputPath))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.ContractResolver = new PlanDimensionContractResolver();
                serializer.Serialize(file, view);
            }
        }
        internal static void To(string outPath, List<KeyValuePair<View, IEnumerable<Dimension>>> list)
        {
            // An empty list writes no file at all, because the document is taken from the first
            // pair's view.
            if (list.Count < 1)
            {
                return;
            }
            // The converter uses the first view's document to resolve every Reference in the list.
            var doc = list[0].Key.Document;
            using (StreamWriter file = File.CreateText(outPath))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.ContractResolver = new PlanDimensionContractResolver();
                serializer.Converters.Add(new ReferenceJsonConverter(doc));
                // Every object gets a $type entry, except the objects that converters write
                // through WriteWithoutTypeNames.
                serializer.TypeNameHandling = TypeNameHandling.Objects;
                serializer.Error += RecordError;

                serializer.Serialize(file, list);
            }
        }
        public static void To<T>(string outputPath, T data, params JsonConverter[] jsonConverters)
        {
            using (StreamWriter file = File.CreateText(outputPath))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.ContractResolver = new PlanDimensionContractResolver();
                serializer.TypeNameHandling = TypeNameHandling.Objects;
                foreach (var converter in jsonConverters)
                {
                    serializer.Converters.Add(converter);
                }
                serializer.Error += RecordError;

                serializer.Serialize(file, data);
            }
        }
        /// <summary>
        /// Unlike the other overloads, this one writes to a writer the caller owns and leaves it
        /// open. It takes any contract resolver and skips reference loops instead of failing on
        /// them.
        /// </summary>
        public static void To<T>(TextWriter streamWriter, T data, IContractResolver contractResolver, params JsonConverter[] converters)
        {
            JsonSerializer serializer = new JsonSerializer();
            serializer.ContractResolver = contractResolver;
            serializer.TypeNameHandling = TypeNameHandling.Objects;
            serializer.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            converters.ToList().ForEach(converter => serializer.Converters.Add(converter));
            serializer.Error += RecordError;

            serializer.Serialize(streamWriter, data);
        }
    }
}

/*
 * JSON helpers over three libraries: Newtonsoft.Json for most serialization,
 * DataContractJsonSerializer for data-contract types, and System.Text.Json only to check validity.
 * The type-restricted SerializeToJSON pairs Newtonsoft with ShouldSerializeContractResolver.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.Json;

namespace BelviLix.AutoDesign.Common.Utils {
    public static class SerializationUtils {
        private static readonly JsonSerializerSettings DefaultSettings = new JsonSerializerSettings() { Formatting = Formatting.None, };

        /// <summary>
        /// Write an object as JSON.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string SerializeToJSON(object obj, Type type) {
            using MemoryStream ms = new MemoryStream();
            using StreamWriter sw = new StreamWriter(ms, new UTF8Encoding(false));
            using JsonTextWriter jtw = new JsonTextWriter(sw);

            Newtonsoft.Json.JsonSerializer serializer = Newtonsoft.Json.JsonSerializer.Create(DefaultSettings);
            // For objects of the given type or a subtype, a property is written only if the given
            // type has a public member of that name. A derived object serialized as its base type
            // therefore loses its derived-only properties.
            serializer.ContractResolver = new ShouldSerializeContractResolver(type);

            serializer.Serialize(jtw, obj);
            // Flushing pushes buffered text into the memory stream before its bytes are read;
            // without it the JSON could come out cut short.
            sw.Flush();

            ms.Seek(0, SeekOrigin.Begin);
            // GetBuffer can be longer than the content, so only ms.Length bytes are decoded.
            string json = Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Length);

            return json;
        }

        public static string SerializeToJSON(object obj) {
            return JsonConvert.SerializeObject(obj, DefaultSettings);
        }

        public static string SerializeToJSON(object obj, JsonSerializerSettings settings) {
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static string SerializeToJSONUsingDataContracts(object obj) {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());

            MemoryStream ms = new MemoryStream();
            // The buffer decoded below is the stream's full capacity, whose unused tail of zero
            // bytes the Trim removes.
            serializer.WriteObject(ms, obj);

            // NOTE: There seems to be unnecessary null terminators after serialization
            string json = Encoding.UTF8.GetString(ms.GetBuffer()).Trim('\0');
            return json;
        }

        public static bool TryDeserializeFromJSON<T>(string json, out T obj) {
            try {
                obj = DeserializeFromJSON<T>(json);
                return true;
            } catch (Exception) {
                // Any failure, including invalid JSON, gives default(T) and false.
                obj = default;
                return false;
            }
        }

        public static T DeserializeFromJSON<T>(string json) {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static T DeserializeFromJSONUsingDataContracts<T>(string json) where T : class {
            T obj;

            // The result is cast with as, so a mismatched type yields null rather than an
            // exception.
            var serializer = new DataContractJsonSerializer(typeof(T));
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json));

            // NOTE: Generic DataContractJsonSerializer.ReadObject&lt;T&gt;(Stream) was causing casting exceptions
            obj = serializer.ReadObject(ms) as T;
            return obj;
        }

        public static bool IsValidJSON(this string json) {
            // Parsing uses System.Text.Json's default rules, so input with comments or trailing
            // commas counts as invalid.
            if (String.IsNullOrEmpty(json) || String.IsNullOrWhiteSpace(json))
                return false;

            try {
                JsonDocument.Parse(json);
                return true;
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception) {
#pragma warning restore CA1031 // Do not catch general exception types
                return false;
            }
        }
    }
}

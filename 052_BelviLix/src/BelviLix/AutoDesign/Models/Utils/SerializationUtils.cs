/*
 * Converts objects to and from JSON text with DataContractJsonSerializer, using the runtime type
 * when writing and the requested type when reading.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace BelviLix.AutoDesign.Models.Utils
{
    public static class SerializationUtils
    {
        public static string SerializeToJSONUsingDataContracts(this object sourceObj)
        {
            var serializer = new DataContractJsonSerializer(sourceObj.GetType());
            var stream = new MemoryStream();
            serializer.WriteObject(stream, sourceObj);
            // GetBuffer returns the whole internal buffer, which can run past the written bytes
            // with zeros, hence the trim of NUL characters.
            return Encoding.UTF8.GetString(stream.GetBuffer()).Trim('\x0');
        }

        public static T DeserializeFromJSONUsingDataContracts<T>(this string json) where T : class
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            var stream = new MemoryStream(bytes);

            var serializer = new DataContractJsonSerializer(typeof(T));
            // The as cast gives null instead of throwing when the result is not a T.
            return serializer.ReadObject(stream) as T;
        }
    }
}

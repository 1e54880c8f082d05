using System;
using System.Linq;
using MathNet.Spatial.Euclidean;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnderfloorHeating.Common.Helpers
{
    /// <summary>
    /// Reads a polygon as written by the default serializer (its "Vertices" list of X/Y points);
    /// Polygon2D has more than one constructor, so the serializer cannot create it by itself.
    /// </summary>
    public class Polygon2DJsonConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) => objectType == typeof(Polygon2D);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var vertices = JObject.Load(reader)["Vertices"]?.Select(v => new Point2D((double)v["X"], (double)v["Y"])).ToList();
            return vertices == null ? null : new Polygon2D(vertices);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }
}

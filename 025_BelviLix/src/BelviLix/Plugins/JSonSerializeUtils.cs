using Newtonsoft.Json;

namespace BelviLix.Plugins
{
    /// <summary>JSON text of the plug-ins' data, as the Connect modules store and read it.</summary>
    public static class JSonSerializeUtils
    {
        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}

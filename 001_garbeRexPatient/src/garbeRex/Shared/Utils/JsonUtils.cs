/*
 * Json.NET wrappers limited to reference types. The async variants run the synchronous call on the
 * thread pool, offloading CPU work without doing any asynchronous I/O.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace garbeRex.Shared.Utils
{
    public static class JsonUtils
    {
        public static T Deserialize<T>(string json) where T : class
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static Task<T> DeserializeAsync<T>(string json) where T : class
        {
            // Parse exceptions surface when the returned task is awaited, not at the call.
            return Task.Run(() => Deserialize<T>(json));
        }

        public static string Serialize<T>(T value) where T : class
        {
            return JsonConvert.SerializeObject(value);
        }

        public static Task<string> SerializeAsync<T>(T value) where T : class
        {
            return Task.Run(() => Serialize(value));
        }
    }
}

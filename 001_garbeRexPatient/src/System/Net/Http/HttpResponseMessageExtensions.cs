/*
 * Helpers on HttpResponseMessage that read the body as a string and deserialize it with Json.NET,
 * plus a check that treats a 401 status as an expired token.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace System.Net.Http
{
    public static class HttpResponseMessageExtensions
    {
        public static async Task<T> ReadAsAsync<T>(this HttpResponseMessage message)
        {
            return JsonConvert.DeserializeObject<T>(await message.Content.ReadAsStringAsync());
        }

        public static Task<T> ReadAsAsyncV2<T>(this HttpResponseMessage httpResponseMessage)
         {
            // Runs the read and the parse on a thread-pool thread, so deserializing a large body
            // does not occupy the caller's context.
            return Task.Run(async () =>
            {
                return JsonConvert.DeserializeObject<T>(await httpResponseMessage.Content.ReadAsStringAsync());
            });
         }

        public static bool HasExpiredAuthorizationToken(this HttpResponseMessage httpResponseMessage)
        {
             return httpResponseMessage.StatusCode == System.Net.HttpStatusCode.Unauthorized;
        }
    }
}

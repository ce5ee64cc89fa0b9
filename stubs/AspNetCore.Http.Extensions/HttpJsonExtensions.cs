// Stand-in for the AspNetCore.Http.Extensions package, which no registry serves. Written from this
// project's callers only (Remote/CloudMibwalkApi.cs and _valrevel/ModelsDirectory/Api/Client/
// HttpExtensions.cs): JSON over HttpContent/HttpClient with Newtonsoft.Json and its default settings
// (property names matched ignoring case, enums read from names or numbers).
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace AspNetCore.Http.Extensions
{
    public static class HttpJsonExtensions
    {
        /// <summary>
        /// Reads the whole body as text and deserialises it to T. An empty body gives default(T).
        /// </summary>
        public static async Task<T> ReadAsJsonAsync<T>(this HttpContent content)
        {
            var json = await content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// PUTs data serialised as application/json (UTF-8) and returns the response, whatever
        /// its status.
        /// </summary>
        public static Task<HttpResponseMessage> PutAsJsonAsync<T>(this HttpClient client, string requestUri, T data)
        {
            var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            return client.PutAsync(requestUri, content);
        }
    }
}

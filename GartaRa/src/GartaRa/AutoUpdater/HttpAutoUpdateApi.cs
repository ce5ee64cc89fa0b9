using System;
using System.Net.Http;
using System.Threading.Tasks;
using _valrevel.ModelsDirectory.Api.Client;

namespace GartaRa.AutoUpdater
{
    /// <summary>
    /// Client of the auto-update API. Each call builds and disposes its own HttpClient. A server
    /// that cannot be reached or does not answer in time gives CannotConnectToTheServerException;
    /// any other non-success status gives HttpApiException.
    /// </summary>
    public class HttpAutoUpdateApi
    {
        private readonly AutoUpdateUrls _urls;

        public HttpAutoUpdateApi(AutoUpdateUrls urls)
        {
            _urls = urls;
        }

        public async Task<Version> GetVersion(Guid locationId)
        {
            var url = _urls.Version(locationId);
            using (var client = CreateClient(TimeSpan.FromSeconds(10)))
            {
                var response = await Send(() => client.GetAsync<VersionResponse>(url), url);
                return System.Version.Parse(response.Version);
            }
        }

        public async Task<byte[]> GetPackage(Version version)
        {
            var url = _urls.Package(version);
            using (var client = CreateClient(TimeSpan.FromMinutes(10)))
            {
                var response = await Send(() => client.GetAsync(url), url);
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpApiException(response.StatusCode, $"Package {version} not available from {url}: {(int)response.StatusCode} {response.ReasonPhrase}");
                }

                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        private static async Task<T> Send<T>(Func<Task<T>> request, string url)
        {
            try
            {
                return await request();
            }
            catch (HttpRequestException e)
            {
                throw new CannotConnectToTheServerException($"Cannot connect to {url}", e);
            }
            catch (TaskCanceledException e)
            {
                throw new CannotConnectToTheServerException($"No answer in time from {url}", e);
            }
        }

        /// <summary>
        /// A call that takes longer than the timeout is cancelled: ten seconds for the version, as
        /// for the models directory, and longer for a package.
        /// </summary>
        private static HttpClient CreateClient(TimeSpan timeout)
        {
            return new HttpClient { Timeout = timeout };
        }

        public override string ToString()
        {
            return _urls.ToString();
        }

        private class VersionResponse
        {
            public string Version { get; set; }
        }
    }
}

/*
 * Implements IModelsDirectoryApi over HTTP. Each call builds a URL with HttpModelsDirectoryUrls,
 * opens a fresh HttpClient with the optional proxy, runs one HttpExtensions request, and then
 * disposes the client. Lookups that may find nothing return Maybe, listing manufacturers throws on
 * failure, and EnsureModelAvailable sends a PUT.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using _valrevel.ModelsDirectory.Api.Client.Models;

using QuaroRen.Monads;

namespace _valrevel.ModelsDirectory.Api.Client
{
	public class HttpModelsDirectoryApi : IModelsDirectoryApi
	{
		private readonly HttpModelsDirectoryUrls _urls;
		private readonly IWebProxy _proxy;

		public HttpModelsDirectoryApi(HttpModelsDirectoryUrls urls, IWebProxy proxy)
		{
			_urls = urls;
			_proxy = proxy;
		}

		public static HttpModelsDirectoryApi Create(string url, IWebProxy proxy = null)
		{
			// When proxy is left out, it defaults to null, which gives a handler with no explicit
			// proxy.
			return new HttpModelsDirectoryApi(new HttpModelsDirectoryUrls(url), proxy);
		}

		public async Task<Maybe<PollTask[]>> GetTasksFor(int manufacturerId, string modelKey, TaskInclusionPolicy include = TaskInclusionPolicy.Default)
		{
			// The await sits inside the using block, so the client is disposed only after the
			// request completes.
			using (var client = CreateClient(_proxy))
			{
				return await client.GetMaybeAsync<PollTask[]>(_urls.TasksFor(manufacturerId, modelKey, include));
			}
		}

		public async Task<Manufacturer[]> GetManufacturers(ManufacturersFilter filter)
		{
			using (var client = CreateClient(_proxy))
			{
				return await client.GetAsync<Manufacturer[]>(_urls.Manufacturers(filter));
			}
		}

		public async Task EnsureModelAvailable(int manufacturerId, string modelKey, OidModelSaveRequest saveRequest)
		{
			using (var client = CreateClient(_proxy))
			{
				await client.PutAsync(_urls.ModelsByModelKey(manufacturerId, modelKey), saveRequest);
			}
		}

		public async Task<Maybe<OidModel>> GetModel(int manufacturerId, string modelKey)
		{
			using (var client = CreateClient(_proxy))
			{
				return await client.GetMaybeAsync<OidModel>(_urls.ModelsByModelKey(manufacturerId, modelKey));
			}
		}

		private static HttpClient CreateClient(IWebProxy proxy = null)
		{
			// With a null proxy the handler keeps its default proxy settings; otherwise the given
			// proxy is switched on through UseProxy.
			var httpClientHandler = proxy == null
				? new HttpClientHandler()
				: new HttpClientHandler
				{
					Proxy = proxy,
					UseProxy = true
				};

			// Each request gives up after 10 seconds, and HttpClient then raises
			// TaskCanceledException instead of returning a response.
			return new HttpClient(httpClientHandler)
			{
				Timeout = TimeSpan.FromSeconds(10)
			};
		}
	}
}

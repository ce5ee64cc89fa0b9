/*
 * Builds models directory API URLs from a base server URL. It appends a trailing slash once so
 * relative paths join cleanly, and encodes model keys for query strings.
 */
using System;
using _valrevel.ModelsDirectory.Api.Client.Models;

namespace _valrevel.ModelsDirectory.Api.Client
{
	public class HttpModelsDirectoryUrls
	{
		private readonly string _serverUrl;

		public HttpModelsDirectoryUrls(string serverUrl)
		{
			// For example, "base" becomes "base/" while "base/" stays as it is; a null serverUrl
			// throws here.
			if (!serverUrl.EndsWith("/", StringComparison.OrdinalIgnoreCase))
			{
				serverUrl += "/";
			}
			this._serverUrl = serverUrl;
		}

		private string EncodeModelKey(string modelKey)
		{
            // Encodes twice, then replaces every % with ~; for example, a space becomes +, then
            // %2b, giving ~2b.
            return System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.UrlEncode(modelKey)).Replace("%", "~");
		}

		public string TasksFor(int manufacturerId, string modelKey, TaskInclusionPolicy include)
		{
			var url = $"{_serverUrl}Manufacturers/{manufacturerId}/Models/ByModelKeyV3/Tasks?modelKey={EncodeModelKey(modelKey)}";
			// The include parameter is left out for Default and otherwise written as the enum's
			// name.
			if (include != TaskInclusionPolicy.Default)
			{
				url += "&include=" + include.ToString("G");
			}
			return url;
		}

		public string ModelsByModelKey(int manufacturerId, string modelKey)
		{
			return $"{_serverUrl}Manufacturers/{manufacturerId}/Models/ByModelKeyV3?modelKey={EncodeModelKey(modelKey)}";
		}

		public string Manufacturers(ManufacturersFilter filter)
		{
			// Only a true AvailableForAgent adds a query string; false requests the plain
			// Manufacturers path.
			if (filter.AvailableForAgent)
				return _serverUrl + "Manufacturers?availableForAgent=true";

			return _serverUrl + "Manufacturers";
		}
	}
}

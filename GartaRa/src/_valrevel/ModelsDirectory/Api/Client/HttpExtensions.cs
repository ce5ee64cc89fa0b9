/*
 * Extension methods over HttpClient that issue a GET or a PUT and turn the response status into a
 * result or an exception. A 401 becomes TokenExpiredException, any other non-success status
 * becomes HttpApiException carrying FormatErrorMessage's text, and a success is deserialized as
 * JSON through ReadAsJsonAsync. GetMaybeAsync also turns a 404 into None.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using AspNetCore.Http.Extensions;
using QuaroRen.Monads;

namespace _valrevel.ModelsDirectory.Api.Client
{
	public static class HttpExtensions
	{
		public static async Task<string> FormatErrorMessage(this HttpResponseMessage response)
		{
			// For example, a 404 starts with "404 NotFound: " followed by the server's reason
			// phrase.
			var responseText = $"{(int) response.StatusCode} {response.StatusCode}: {response.ReasonPhrase}";
			// Only an application/json body is read and appended. The null check keeps a response
			// with no Content-Type header from being dereferenced.
			if (response.Content.Headers.ContentType != null && response.Content.Headers.ContentType.MediaType == "application/json")
			{
				var content = await response.Content.ReadAsStringAsync();
				responseText += "\r\n" + content;
			}

			// Every message starts with the same fixed prefix, whatever request failed.
			return $"Could not login. The returned response was: {responseText}";
		}

		public static async Task<Maybe<T>> GetMaybeAsync<T>(this HttpClient client, string url)
		{
			var result = await client.GetAsync(url);
			// The 404 check comes before the success test, so a missing resource gives an empty
			// result rather than an exception.
			if (result.StatusCode == System.Net.HttpStatusCode.NotFound)
				return Maybe.None<T>();
			// The 401 check comes before the generic failure check, so it raises
			// TokenExpiredException rather than HttpApiException.
			if (result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				throw new TokenExpiredException(await result.FormatErrorMessage());
			if (!result.IsSuccessStatusCode)
				throw new HttpApiException(result.StatusCode, await result.FormatErrorMessage());
			return Maybe.Some(await result.Content.ReadAsJsonAsync<T>());
		}

		public static async Task<T> GetAsync<T>(this HttpClient client, string url)
		{
			// Unlike in GetMaybeAsync, a 404 here falls through to HttpApiException.
			var result = await client.GetAsync(url);
			if (result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				throw new TokenExpiredException(await result.FormatErrorMessage());
			if (!result.IsSuccessStatusCode)
				throw new HttpApiException(result.StatusCode, await result.FormatErrorMessage());
			return await result.Content.ReadAsJsonAsync<T>();
		}

		public static async Task PutAsync<T>(this HttpClient client, string url, T value)
		{
			// On success the response body is ignored; only the status is checked.
			var result = await client.PutAsJsonAsync(url, value);
			if (result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				throw new TokenExpiredException(await result.FormatErrorMessage());
			if (!result.IsSuccessStatusCode)
				throw new HttpApiException(result.StatusCode, await result.FormatErrorMessage());
		}
	}
}

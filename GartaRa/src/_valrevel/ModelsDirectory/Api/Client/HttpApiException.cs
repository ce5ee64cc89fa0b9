/*
 * Exception that carries the HttpStatusCode of a failed response along with a formatted message;
 * HttpExtensions throws it.
 */
using System;
using System.Net;

namespace _valrevel.ModelsDirectory.Api.Client
{
	public class HttpApiException : Exception
	{
		public HttpStatusCode StatusCode { get; set; }

		public HttpApiException(HttpStatusCode statusCode, string message) : base(message)
		{
			StatusCode = statusCode;
		}
	}
}

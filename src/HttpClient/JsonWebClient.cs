/*
 * Sends JSON requests and reads JSON responses with a new WebClient per call. An injected
 * IJsonSerializer does the conversion, defaulting to JavaScriptJsonSerializer. Each method sets a
 * JSON content-type header. Any non-success HTTP status surfaces as the WebClient's WebException.
 */
using Calrevel.PelvoLor.HttpClient.Serializers;
using System.Net;

namespace Calrevel.PelvoLor.HttpClient
{
    public class JsonWebClient : IJsonWebClient
    {
        private const string JsonContentTypeHeader = "application/json; charset=utf-8";

        private readonly IJsonSerializer _serializer;

        public JsonWebClient(IJsonSerializer serializer = null)
        {
            // A null argument selects the default serializer, so _serializer is never null.
            _serializer = serializer ?? new JavaScriptJsonSerializer();
        }

        public T MakeServiceRequest<T>(string uri, object request, string method)
        {
            // With the default serializer, a null request serializes to an empty string and is
            // sent as an empty body.
            var requestJson = _serializer.Serialize(request);
            using (WebClient webClient = new WebClient())
            {
                webClient.Headers[HttpRequestHeader.ContentType] = JsonContentTypeHeader;
                // UploadString sends the body with the caller's method, e.g. "POST" or "PUT". An
                // empty response deserializes to default(T) with the default serializer.
                var responseJson = webClient.UploadString(uri, method, requestJson);
                return _serializer.Deserialize<T>(responseJson);
            }
        }

        public void MakeServiceRequestVoid(string uri, object request, string method)
        {
            var requestJson = _serializer.Serialize(request);
            using (WebClient webClient = new WebClient())
            {
                webClient.Headers[HttpRequestHeader.ContentType] = JsonContentTypeHeader;
                webClient.UploadString(uri, method, requestJson);
            }
        }

        public T GetObjectFromUrl<T>(string uri)
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.Headers[HttpRequestHeader.ContentType] = JsonContentTypeHeader;
                // DownloadString issues a GET. The content-type header is still set, though no
                // body is sent.
                var responseJson = webClient.DownloadString(uri);
                return _serializer.Deserialize<T>(responseJson);
            }
        }
    }
}

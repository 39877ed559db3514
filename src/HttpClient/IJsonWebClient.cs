/*
 * Declares typed and void service requests by URI, request object and method, plus a typed URL
 * fetch.
 */
namespace Calrevel.PelvoLor.HttpClient {
    public interface IJsonWebClient
    {
        T MakeServiceRequest<T>(string uri, object request, string method);

        void MakeServiceRequestVoid(string uri, object request, string method);
        
        T GetObjectFromUrl<T>(string uri);
    }
}

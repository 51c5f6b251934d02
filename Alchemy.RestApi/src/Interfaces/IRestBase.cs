/*
 * Declares shared REST plumbing that the endpoint interfaces extending it inherit: default URL
 * prefix and API versions, login and logout, client creation, request processing and
 * deserialization. Results come back through out parameters, each call reporting the HTTP status
 * code, its description and an IErrorResponse, while Login and Logout also return a bool.
 */
using RestSharp;
using System.Net;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestBase
    {
        string DefaultUrlPrefix { get; set; }
        string DefaultApiVersion { get; set; }
        string EventLogApiVersion { get; set; }
        /// <summary>
        /// The token produced here is what Logout and the token-taking ProcessRequest overloads
        /// expect.
        /// </summary>
        bool Login(IRestClient restClient, string userName, string password, out IAuthenticationToken authenticationToken, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
        bool Logout(IRestClient restClient, IAuthenticationToken authenticationToken, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
        /// <summary>
        /// One overload takes a whole url, the other a protocol and url separately; the proxy is
        /// optional in both.
        /// </summary>
        IRestClient CreateRestClient(string url, IWebProxy? proxy = null);
        IRestClient CreateRestClient(string protocol, string url, IWebProxy? proxy = null);
        string ProcessRequest(string endpoint, IRestClient restClient, RestRequest restRequest, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
        string ProcessRequest(string endpoint, IRestClient restClient, RestRequest restRequest, IAuthenticationToken authenticationToken, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
        /// <summary>
        /// Only this overload adds a nextLink out value.
        /// </summary>
        string ProcessRequest(string endpoint, IRestClient restClient, RestRequest restRequest, IAuthenticationToken authenticationToken, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse, out string nextLink);
        /// <summary>
        /// Returns object, so callers must cast the result to the Type they passed in.
        /// </summary>
        object DeserializeResponse(string content, Type type);
        string GetNextWebAddress(string links);
    }
}

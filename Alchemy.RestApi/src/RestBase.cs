/*
 * Shared HTTP plumbing for the REST wrapper classes. It builds RestSharp clients whose base
 * address ends in "/api" and sends requests with a version-specific Accept header and an optional
 * X-Auth-Token. Any reply other than a non-empty 200 JSON body becomes an exception. Derived
 * classes build a RestRequest, pass it to ProcessRequest, and turn the returned string into models
 * with DeserializeResponse. Paged endpoints keep requesting the relative next link that
 * GetNextWebAddress pulls from the Links response header. Public operations report success as a
 * bool: they catch and log the exception, and the out status values keep whatever ProcessRequest
 * assigned before it threw.
 */
using Alchemy.Logging;
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Alchemy.RestApi
{
    /// <summary>
    /// Base for every endpoint wrapper. It holds only the user agent and three settable strings, so
    /// one instance can serve any number of clients.
    /// </summary>
    public class RestBase : IRestBase
    {
        /// <summary>
        /// Copied into the options of every client built by either CreateRestClient overload.
        /// </summary>
        private readonly string _userAgent;

        #region Constructors

        /// <summary>
        /// Sets the defaults for the three string properties. They stay settable, and
        /// ProcessRequest and CreateRestClient read them on each call, so a change applies to later
        /// requests only.
        /// </summary>
        public RestBase(string userAgent)
        {
            _userAgent = userAgent;

            DefaultUrlPrefix = "https://www.learning-portal.example/";
            DefaultApiVersion = "application/vnd.alchemy.20220610+json;";
            EventLogApiVersion = "application/vnd.alchemy.20181106+json;";
        }

        #endregion Constructors

        #region Authentication
        /// <summary>
        /// Posts the credentials as JSON to /login/ without a token and deserializes the reply into
        /// the token. It returns false and leaves authenticationToken null if ProcessRequest throws
        /// for a failed reply.
        /// </summary>
        public bool Login(IRestClient restClient, string userName, string password, out IAuthenticationToken authenticationToken, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // The out values are set before the try, so even a failure before any request leaves
            // them defined.
            authenticationToken = null;
            statusCode = new HttpStatusCode();
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                var userAuthentication = new UserAuthentication()
                {
                    username = userName,
                    password = password
                };
                const string endpoint = "/login/";
                var restRequest = new RestRequest(endpoint, Method.Post)
                {
                    RequestFormat = DataFormat.Json
                };
                restRequest.AddJsonBody(userAuthentication);
                // Asks the login reply to embed the user's capabilities alongside the token.
                restRequest.AddQueryParameter("expand[]", "capabilities");

                // Uses the token-less overload because no token exists yet at this point.
                string content = ProcessRequest(endpoint, restClient, restRequest, out statusCode, out statusDescription, out errorResponse);
                authenticationToken = DeserializeResponse(content, typeof(AuthenticationToken)) as AuthenticationToken;
                
                return true;
            }
            catch (Exception ex)
            {
                // The exception is only logged at Debug level. The caller learns of the failure
                // through the false result and the out status values.
                Logger.Log(ex, GetType(), LoggingLevel.Debug);
                return false;
            }
        }

        /// <summary>
        /// Posts to /logout/ with the token in X-Auth-Token. The result is true only when
        /// ProcessRequest does not throw, which means the server must answer 200 with a non-empty
        /// JSON body.
        /// </summary>
        public bool Logout(IRestClient restClient, IAuthenticationToken authenticationToken, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            statusCode = new HttpStatusCode();
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                const string endpoint = "/logout/";
                var restRequest = new RestRequest(endpoint, Method.Post)
                {
                    RequestFormat = DataFormat.Json
                };
                // The returned content is discarded; only the absence of an exception matters
                // here.
                ProcessRequest(endpoint, restClient, restRequest, authenticationToken, out statusCode, out statusDescription, out errorResponse);
                
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType(), LoggingLevel.Debug);
                return false;
            }
        }
        #endregion Authentication

        #region REST
        public IRestClient CreateRestClient(string protocol, string url, IWebProxy proxy = null)
        {
            // Returned unchanged as the fallback when building the real client throws, for example
            // from an invalid Uri. It has no base address or user agent.
            IRestClient restClient = new RestClient();

            try
            {
                string baseUrl;
                // The slash check keeps exactly one slash before "api" whether or not the host
                // string ends with one.
                if (url.EndsWith("/", StringComparison.InvariantCultureIgnoreCase))
                {
                    baseUrl = protocol + "://" + url + "api";
                }
                else
                {
                    baseUrl = protocol + "://" + url + "/api";
                }

                restClient = new RestClient(
                    new RestClientOptions()
                    {
                        UserAgent = _userAgent,
                        BaseUrl = new Uri(baseUrl),
                        Proxy = proxy
                    }
                );
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType(), LoggingLevel.Debug);
            }

            return restClient;
        }

        /// <summary>
        /// Builds a client from a single address. It returns null for a blank address or one that
        /// cannot become absolute even with DefaultUrlPrefix in front of it.
        /// </summary>
        public IRestClient CreateRestClient(string url, IWebProxy proxy = null)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return null;
            }

            IRestClient restClient = new RestClient();

            try
            {
                var baseUrl = url.TrimEnd('/');

                // A value that is not already an absolute URI, such as a bare tenant name "acme",
                // becomes DefaultUrlPrefix + "acme" before it is parsed again.
                if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out var urlGenerated))
                {
                    baseUrl = DefaultUrlPrefix + baseUrl;
                    if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out urlGenerated))
                    {
                        return null;
                    }
                }

                // The suffix is added after validation, so the parsed urlGenerated is never used;
                // only the string moves on.
                baseUrl += "/api";

                restClient = new RestClient(
                    new RestClientOptions()
                    {
                        UserAgent = _userAgent,
                        BaseUrl = new Uri(baseUrl),
                        Proxy = proxy
                    }
                );
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType(), LoggingLevel.Debug);
            }

            return restClient;
        }

        /// <summary>
        /// Convenience overload with no token and no next link; it forwards to the full version.
        /// </summary>
        public string ProcessRequest(string endpoint, IRestClient restClient, RestRequest restRequest, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            return ProcessRequest(endpoint, restClient, restRequest, null, out statusCode, out statusDescription, out errorResponse, out _);
        }

        /// <summary>
        /// Authenticated overload that discards the next link, for endpoints that are not paged.
        /// </summary>
        public string ProcessRequest(string endpoint, IRestClient restClient, RestRequest restRequest, IAuthenticationToken authenticationToken, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {            
            return ProcessRequest(endpoint, restClient, restRequest, authenticationToken, out statusCode, out statusDescription, out errorResponse, out _);
        }

        /// <summary>
        /// Token-less overload that still reports the next-page link.
        /// </summary>
        public string ProcessRequest(string endpoint, IRestClient restClient, RestRequest restRequest, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse, out string nextLink)
        {
            return ProcessRequest(endpoint, restClient, restRequest, null, out statusCode, out statusDescription, out errorResponse, out nextLink);
        }

        /// <summary>
        /// Adds headers, executes synchronously, and returns the body only for a 200 reply whose
        /// content type equals "application/json" and whose body is not blank. Every other outcome
        /// throws after the out values have been assigned, so callers that catch still see the
        /// status and any parsed error body.
        /// </summary>
        public string ProcessRequest(string endpoint, IRestClient restClient, RestRequest restRequest, IAuthenticationToken authenticationToken, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse, out string nextLink)
        {
            string content = null;

            // An Accept header the caller already added takes precedence over the version
            // defaults.
            if (!restRequest.Parameters.Any(x => x.Type == ParameterType.HttpHeader && x.Name.Equals("Accept", StringComparison.OrdinalIgnoreCase)))
            {
                // Exact string match, so only an endpoint passed exactly as "/event_logs/" gets
                // the event-log API version.
                if (endpoint.Equals("/event_logs/"))
                {
                    restRequest.AddHeader("Accept", EventLogApiVersion);
                }
                else
                {
                    restRequest.AddHeader("Accept", DefaultApiVersion);
                }
            }

            restRequest.AddHeader("Accepts", "application/json");

            if (authenticationToken != null)
            {
                restRequest.AddHeader("X-Auth-Token", authenticationToken.token);
            }

            var response = restClient.Execute(restRequest);

            // These out values are assigned before the success check. Because out parameters alias
            // the caller's variables, they stay visible even when the method later throws.
            statusCode = response.StatusCode;
            statusDescription = response.StatusDescription;
            errorResponse = new ErrorResponse();
            // Stays empty unless the reply succeeded, which ends the paging loops in the derived
            // classes.
            nextLink = string.Empty;

            if (response.StatusCode == HttpStatusCode.OK && response.ContentType.Equals("application/json", StringComparison.InvariantCultureIgnoreCase))
            {
                content = response.Content;
                // A missing "Links" header yields null, which GetNextWebAddress maps to an empty
                // string.
                nextLink = GetNextWebAddress(response.Headers.FirstOrDefault(x => x.Name.Equals("Links"))?.Value.ToString());
            }

            // This one check covers a non-200 status, a non-JSON type, and a 200 reply with an
            // empty body, so all three become failures.
            if (string.IsNullOrWhiteSpace(content))
            {
                try
                {
                    // A failure to parse the error body is only logged. The message below uses ?.
                    // because the result can be null, for example when the body is empty.
                    errorResponse = DeserializeResponse(response.Content, typeof(ErrorResponse)) as ErrorResponse;
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.Message, GetType(), LoggingLevel.Normal);
                }
                throw new Exception($"REST {endpoint} request to {GetClientBaseUrl(restClient)} was not successful.  Status Code: {(int)response.StatusCode} Status Description: {response.StatusDescription} Status Body: {errorResponse?.id},{errorResponse?.message}");
            }

            Logger.Log($"REST {endpoint} request to {GetClientBaseUrl(restClient)} was successful.", GetType(), LoggingLevel.Normal);
            return content;
        }

        /// <summary>
        /// Returns a placeholder instead of throwing when the client, its options, or its base
        /// address is null, so the log and exception text can always be built.
        /// </summary>
        private static string GetClientBaseUrl(IRestClient client)
        {
            return client?.Options?.BaseUrl?.ToString() ?? "[No BaseUrl found]";
        }

        /// <summary>
        /// Wraps Json.NET with a runtime type. Callers cast the result with "as" to the concrete
        /// model they asked for.
        /// </summary>
        public object DeserializeResponse(string content, Type type)
        {
            return JsonConvert.DeserializeObject(content, type);
        }

        public string GetNextWebAddress(string links)
        {
            try
            {
                if (links == null)
                {
                    return string.Empty;
                }

                var linkSplit = links.Split(',');

                var nextLink = linkSplit.FirstOrDefault(x => x.Contains("rel=\"next\""));

                if (string.IsNullOrWhiteSpace(nextLink))
                {
                    return string.Empty;
                }

                var regex = new Regex(@"/api(.*?)>");
                var nextLinkMatch = regex.Match(nextLink);

                // If the regex does not match, Groups[1].Value is an empty string, so paging stops
                // rather than failing.
                return nextLinkMatch.Groups[1].Value;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public string DefaultUrlPrefix { get; set; }

        public string DefaultApiVersion { get; set; }

        public string EventLogApiVersion { get; set; }

        #endregion REST

        #region Courses
        /// <summary>
        /// Audio counterpart of ProcessRequest. It returns the raw response bytes and succeeds only
        /// on a 200 reply whose content type starts with "audio/".
        /// </summary>
        public byte[] ProcessAudioRequest(
            string endpoint,
            IRestClient restClient,
            RestRequest restRequest,
            IAuthenticationToken authenticationToken,
            out HttpStatusCode statusCode,
            out string statusDescription,
            out IErrorResponse errorResponse)
        {
            if (!restRequest.Parameters.Any(p =>
                    p.Type == ParameterType.HttpHeader &&
                    p.Name.Equals("Accept", StringComparison.OrdinalIgnoreCase)))
            {
                // An MP3 vendor type is the default Accept value, and as in ProcessRequest a
                // caller-supplied Accept header wins.
                restRequest.AddHeader("Accept", "application/vnd.alchemy.v1+mp3");
            }

            restRequest.AddHeader("Content-Type", "application/json");

            if (authenticationToken != null)
                restRequest.AddHeader("X-Auth-Token", authenticationToken.token);

            var response = restClient.Execute(restRequest);

            statusCode = response.StatusCode;
            statusDescription = response.StatusDescription;
            errorResponse = new ErrorResponse();

            // Any other status or content type throws. Errors while parsing the error body are
            // swallowed, so the exception message may show empty id and message fields.
            if (response.StatusCode != HttpStatusCode.OK ||
                !response.ContentType.StartsWith("audio/", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    errorResponse = DeserializeResponse(response.Content, typeof(ErrorResponse)) as ErrorResponse;
                }
                catch { }

                throw new Exception(
                    $"REST {endpoint} request to {GetClientBaseUrl(restClient)} failed.  " +
                    $"Status {(int)response.StatusCode} {response.StatusDescription}.  " +
                    $"Body: {errorResponse?.id}, {errorResponse?.message}");
            }

            Logger.Log($"REST {endpoint} request to {GetClientBaseUrl(restClient)} returned audio.",
                       GetType(), LoggingLevel.Normal);

            return response.RawBytes;
        }

        #endregion Courses
    }
}

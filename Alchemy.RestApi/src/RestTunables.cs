using Alchemy.Logging;
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;

namespace Alchemy.RestApi
{
    /// <summary>
    /// Wraps the config endpoint. Unlike the other clients, these calls send no authentication
    /// token.
    /// </summary>
    public sealed class RestTunables : RestBase, IRestTunables
    {
        /// <summary>
        /// Represents an interface to the Tunables API
        /// </summary>
        /// <param name="userAgent">The user agent used when requesting data</param>
        public RestTunables(string userAgent)
            : base(userAgent)
        {
        }

        /// <summary>
        /// Gets a list of all Tunable api values
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="tunables">An object that contains a list of all Tunable api values</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetTunables(IRestClient restClient, out List<ITunable> tunables, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // Outputs are set first so the false path returns an empty list and default status
            // values.
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();
            tunables = new List<ITunable>();

            try
            {
                var request = new RestRequest("/configs/", Method.Get) { RequestFormat = DataFormat.Json };
                // Only id, category and value are requested for each tunable.
                request.AddQueryParameter("fields", "id,category,value");

                string nextUrl;
                // This overload of ProcessRequest takes no token, so the request goes out without
                // authentication.
                tunables.AddRange(DeserializeResponse(ProcessRequest("/configs/", restClient, request, out statusCode, out statusDescription, out errorResponse, out nextUrl), typeof(List<Tunable>)) as List<Tunable>);
                // Pages are followed until the next link is null, empty or whitespace.
                while (!string.IsNullOrWhiteSpace(nextUrl))
                {
                    // Later pages use only the server's next link.
                    request = new RestRequest(nextUrl, Method.Get) { RequestFormat = DataFormat.Json };
                    tunables.AddRange(DeserializeResponse(ProcessRequest("/configs/", restClient, request, out statusCode, out statusDescription, out errorResponse, out nextUrl), typeof(List<Tunable>)) as List<Tunable>);
                }

                // The status fields describe the last page fetched.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType());
                return false;
            }
        }

        /// <summary>
        /// Gets the Tunable with the specified id
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="id">The Tunable id</param>
        /// <param name="tunable">The Tunable</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetTunable(IRestClient restClient, string id, out ITunable tunable, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // The tunable stays null when the request fails.
            tunable = null;
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                // The id is joined into the path as given. For example, the id "abc" gives
                // "/configs/abc/".
                var resourceUrl = "/configs/" + id + "/";
                var request = new RestRequest(resourceUrl, Method.Get) { RequestFormat = DataFormat.Json };

                // The same path string is passed as the request path and as the first argument to
                // ProcessRequest.
                tunable = DeserializeResponse(ProcessRequest(resourceUrl, restClient, request, out statusCode, out statusDescription, out errorResponse), typeof(Tunable)) as Tunable;

                // True is returned whenever no exception was thrown, whatever the status code.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType());
                return false;
            }
        }
    }
}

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
    /// Wraps the worksite endpoints: listing worksites, searching them by name, and fetching one by
    /// id.
    /// </summary>
    public sealed class RestWorksite : RestBase, IRestWorksite
    {
        /// <summary>
        /// Represents an interface to the Worksite API
        /// </summary>
        /// <param name="userAgent">The user agent used when requesting data</param>
        public RestWorksite(string userAgent)
            : base(userAgent)
        {
        }

        /// <summary>
        /// Gets a list of available worksites
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="worksites">An object, if returned, that contains a list of all company worksites</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetWorksites(IRestClient restClient, IAuthenticationToken authenticationToken, out List<IWorksite> worksites, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // Passing null for the name skips the name filter, so all worksites are requested.
            return GetWorksites(restClient, null, authenticationToken, out worksites, out statusCode, out statusDescription, out errorResponse);
        }

        /// <summary>
        /// Gets a list of available worksites
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="name">A <see cref="string"/>, if not null, that contains the name to search for.</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="worksites">An object, if returned, that contains a list of all company worksites</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetWorksites(IRestClient restClient, string name, IAuthenticationToken authenticationToken, out List<IWorksite> worksites, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // The list is created up front so failures return an empty list rather than null.
            worksites = new List<IWorksite>();
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                var request = new RestRequest("/worksites/", Method.Get) { RequestFormat = DataFormat.Json };

                // Only a null name skips the filter. An empty string is still sent as the name
                // parameter.
                if (name != null)
                {
                    request.AddQueryParameter("name", name);
                }

                // Only the first page is read; no next link is followed here.
                worksites.AddRange(DeserializeResponse(ProcessRequest("/worksites/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse), typeof(List<Worksite>)) as List<Worksite>);

                // True means no exception was thrown. The status code still needs checking.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType());
                return false;
            }
        }

        /// <summary>
        /// Gets a worksite by a given id
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="id">The worksite's unique identifier</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="worksite">A worksite, if returned, that matches the given id</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetWorksite(IRestClient restClient, int id, IAuthenticationToken authenticationToken, out IWorksite worksite, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // The worksite stays null unless it is deserialized.
            worksite = null;
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                // The id is placed in the path. For example, id 7 gives "/worksites/7/".
                var url = $"/worksites/{id}/";
                var request = new RestRequest(url, Method.Get) { RequestFormat = DataFormat.Json };

                // The path string is passed as the request path and as the first argument to
                // ProcessRequest.
                worksite = DeserializeResponse(ProcessRequest(url, restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse), typeof(Worksite)) as Worksite;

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

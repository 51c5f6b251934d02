/*
 * Reads categories from /categories/, optionally filtered by id, and follows next-page links until
 * none remain, appending each page to one list. Each page request is a fresh RestRequest built
 * only from the captured link path. The original endpoint string is still passed to ProcessRequest
 * so the Accept header choice and log messages stay the same.
 */
using Alchemy.Logging;
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;

namespace Alchemy.RestApi
{
    public sealed class RestCategory : RestBase, IRestCategory
    {
        #region Constructors

        public RestCategory(string userAgent)
            : base(userAgent)
        { }

        #endregion Constructors

        #region Categories
        /// <summary>
        /// Passes -1 as the id, which is the sentinel for "no id filter".
        /// </summary>
        public bool GetCategories(IRestClient restClient, IAuthenticationToken authenticationToken, out List<ICategory> categories, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            return GetCategories(restClient, authenticationToken, -1, out categories, out statusCode, out statusDescription, out errorResponse);
        }

        public bool GetCategories(IRestClient restClient, IAuthenticationToken authenticationToken, int id, out List<ICategory> categories, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // The list is created before the try. If a later page fails, the pages already read
            // remain in the list even though the method returns false.
            categories = new List<ICategory>();
            statusCode = new HttpStatusCode();
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                const string endpoint = "/categories/";
                var restRequest = new RestRequest(endpoint, Method.Get)
                {
                    RequestFormat = DataFormat.Json
                };

                if (id != -1)
                {
                    restRequest.AddQueryParameter("id", id.ToString());
                }

                restRequest.AddQueryParameter("fields", "id,name,order,translated_names");
                // Asks for up to 100 items per page, which reduces how many round trips the paging
                // loop needs.
                restRequest.AddQueryParameter("per_page", "100");

                string content = ProcessRequest(endpoint, restClient, restRequest, authenticationToken, out statusCode, out statusDescription, out errorResponse, out string nextLink);

                categories.AddRange(DeserializeResponse(content, typeof(List<Category>)) as List<Category>);

                while (!string.IsNullOrWhiteSpace(nextLink))
                {
                    // No query parameters are added again here; the follow-up request relies on
                    // whatever path and query GetNextWebAddress captured from the link.
                    restRequest = new RestRequest(nextLink, Method.Get)
                    {
                        RequestFormat = DataFormat.Json
                    };
                    content = ProcessRequest(endpoint, restClient, restRequest, authenticationToken, out statusCode, out statusDescription, out errorResponse, out nextLink);

                    // A null result from the cast would make AddRange throw, which the catch turns
                    // into a false return.
                    categories.AddRange(DeserializeResponse(content, typeof(List<Category>)) as List<Category>);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType(), LoggingLevel.Debug);
                return false;
            }
        }
        #endregion Categories
    }
}

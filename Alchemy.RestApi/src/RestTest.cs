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
    /// Wraps the test endpoint. Results are limited to published tests that target players.
    /// </summary>
    public sealed class RestTest : RestBase, IRestTest
    {
        /// <summary>
        /// Represents an interface to the Test API
        /// </summary>
        /// <param name="userAgent">The user agent used when requesting data</param>
        public RestTest(string userAgent)
            : base(userAgent)
        {
        }

        /// <summary>
        /// Gets a list of tests
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="worksiteId">A <see cref="int"/> that indicates the users worksite id</param>
        /// <param name="tests">A list of tests that may be populated.</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetTests(IRestClient restClient, IAuthenticationToken authenticationToken, int? worksiteId, out List<ITest> tests, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // All outputs are set before the request so they are defined on every return path.
            tests = new List<ITest>();
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                var request = new RestRequest("/tests/", Method.Get) { RequestFormat = DataFormat.Json };

                request.AddQueryParameter("has_target", "player");
                request.AddQueryParameter("has_status", "published");
                // The course is expanded so each test carries its course object inline.
                request.AddQueryParameter("expand[]", "course");
                // Each page holds up to 100 tests. More tests are fetched through the next link
                // loop.
                request.AddQueryParameter("per_page", "100");
                // The worksite filter is applied only when a worksite id is supplied.
                if (worksiteId.HasValue)
                {
                    request.AddQueryParameter("has_worksite", worksiteId.ToString());
                }
                request.AddQueryParameter("fields", "id,course,status,published_at,archived_at,passing_percent,creator,modifier,created_at,archived_at,question_sections");

                string nextUrl;
                // Results from every page are appended in the order the server returns them.
                tests.AddRange(DeserializeResponse(ProcessRequest("/tests/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse, out nextUrl), typeof(List<Test>)) as List<Test>);
                while (!string.IsNullOrWhiteSpace(nextUrl))
                {
                    // Later pages are requested by their next link only.
                    request = new RestRequest(nextUrl, Method.Get) { RequestFormat = DataFormat.Json };
                    tests.AddRange(DeserializeResponse(ProcessRequest("/tests/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse, out nextUrl), typeof(List<Test>)) as List<Test>);
                }

                // After a multi page fetch, the status fields describe the final page.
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

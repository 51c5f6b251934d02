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
    /// Wraps the parent course endpoint and collects every page into one list.
    /// </summary>
    public sealed class RestParentCourses : RestBase, IRestParentCourses
    {
        /// <summary>
        /// Represents an interface to the Parent Course API
        /// </summary>
        /// <param name="userAgent">The user agent used when requesting data</param>
        public RestParentCourses(string userAgent)
            : base(userAgent)
        {
        }

        /// <summary>
        /// Gets a list of parent courses
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="parentcourses">A list of parent courses that may be populated.</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetParentCourses(IRestClient restClient, IAuthenticationToken authenticationToken, out List<IParentCourse> parentcourses, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // The list is created up front, so callers get an empty list rather than null when the
            // request fails.
            parentcourses = new List<IParentCourse>();
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                var request = new RestRequest("/parent_courses/", Method.Get) { RequestFormat = DataFormat.Json };

                // Only these fields are requested. A model property missing from this list stays
                // at its default value.
                request.AddQueryParameter("fields", "id,name,code,company_specific,translated_names");
                string nextUrl;
                // The first page is read here. The next link, if any, drives the loop below.
                parentcourses.AddRange(DeserializeResponse(ProcessRequest("/parent_courses/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse, out nextUrl), typeof(List<ParentCourse>)) as List<ParentCourse>);
                // Paging continues until the next link is null, empty or whitespace.
                while (!string.IsNullOrWhiteSpace(nextUrl))
                {
                    // Only the next link is used for later pages, with no extra query parameters
                    // added.
                    request = new RestRequest(nextUrl, Method.Get) { RequestFormat = DataFormat.Json };
                    parentcourses.AddRange(DeserializeResponse(ProcessRequest("/parent_courses/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse, out nextUrl), typeof(List<ParentCourse>)) as List<ParentCourse>);
                }

                // The status values reflect the last page fetched, not the first.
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

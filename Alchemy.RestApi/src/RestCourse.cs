/*
 * Lists courses from /courses/ through three public variants that each set their own filters on a
 * fresh request. The variants are editable courses for a locale, all courses, and player-targeted
 * courses for an optional worksite. A shared private method adds the common headers and query
 * parameters, then pages through next links, merging every page into one list.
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
    public sealed class RestCourse : RestBase, IRestCourse
    {
         #region Constructors

        public RestCourse(string userAgent)
            : base(userAgent)
        { }
        #endregion Constructors

        #region Courses
        /// <summary>
        /// Adds the externally-editable filter and a locale. It passes no worksite, so the shared
        /// method adds no has_worksite parameter.
        /// </summary>
        public bool GetEditableCourses(IRestClient restClient, IAuthenticationToken authenticationToken, string locale, out List<ICourse> courses, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            var request = new RestRequest("/courses/", Method.Get){ RequestFormat = DataFormat.Json };
            request.AddQueryParameter("is_editable_externally", "true");

            return GetCourses(restClient, request, authenticationToken, null, locale, out courses, out statusCode, out statusDescription, out errorResponse);
        }

        /// <summary>
        /// Adds no filter of its own, so the result carries only the common filters applied by the
        /// shared method.
        /// </summary>
        public bool GetCourses(IRestClient restClient, IAuthenticationToken authenticationToken, out List<ICourse> courses, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            var request = new RestRequest("/courses/", Method.Get) { RequestFormat = DataFormat.Json };
            return GetCourses(restClient, request, authenticationToken, null, null, out courses, out statusCode, out statusDescription, out errorResponse);
        }

        /// <summary>
        /// Restricts results to courses targeting the player and passes the worksite through. A
        /// null worksiteId leaves the worksite unfiltered.
        /// </summary>
        public bool GetCourses(IRestClient restClient, IAuthenticationToken authenticationToken, int? worksiteId, out List<ICourse> courses, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            var request = new RestRequest("/courses/", Method.Get){RequestFormat = DataFormat.Json};
            request.AddQueryParameter("has_target", "player");
            return GetCourses(restClient, request, authenticationToken, worksiteId, null, out courses, out statusCode, out statusDescription, out errorResponse);
        }
        
        /// <summary>
        /// Common path for all three variants. It mutates the request it receives, so each call
        /// must be given a new RestRequest, which the public overloads do.
        /// </summary>
        private bool GetCourses(IRestClient restClient, RestRequest restRequest, IAuthenticationToken authenticationToken, int? worksiteId, string locale, out List<ICourse> courses, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            courses = new List<ICourse>();
            statusCode = new HttpStatusCode();
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                // The machine name header is attached to the first request here and to every page
                // request below, because each page uses a new request object.
                restRequest.AddHeader("X-Computer-Name", Environment.MachineName);

                restRequest.AddQueryParameter("playable", "true");
                restRequest.AddQueryParameter("externallyApprovedOnly", "true");
                // Limits the returned course fields. The list is not added to page requests, so
                // later pages rely on the next link carrying it.
                restRequest.AddQueryParameter("fields", "type,code,name,locale,company_specific,parent,media,estimated_duration,passing_percent,release_notes,version,intro,description");

                if (worksiteId != null)
                {
                    restRequest.AddQueryParameter("has_worksite", worksiteId.ToString());
                }

                // Only the editable-courses variant passes a locale; a null locale sends no locale
                // filter.
                if (locale != null)
                {
                    restRequest.AddQueryParameter("locale", locale);
                }

                string content = ProcessRequest("/courses/", restClient, restRequest, authenticationToken, out statusCode, out statusDescription, out errorResponse, out string nextLink);

                courses.AddRange(DeserializeResponse(content, typeof(List<Course>)) as List<Course>);

                while (!string.IsNullOrWhiteSpace(nextLink))
                {
                    restRequest = new RestRequest(nextLink, Method.Get)
                    {
                        RequestFormat = DataFormat.Json
                    };
                    // Only this header is set again for each page; the filters come from the
                    // captured next link.
                    restRequest.AddHeader("X-Computer-Name", Environment.MachineName);
                    content = ProcessRequest("/courses/", restClient, restRequest, authenticationToken, out statusCode, out statusDescription, out errorResponse, out nextLink);

                    courses.AddRange(DeserializeResponse(content, typeof(List<Course>)) as List<Course>);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType(), LoggingLevel.Debug);
                return false;
            }
        }
        #endregion Courses
    }
}

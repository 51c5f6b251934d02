/*
 * Adds course queries to IRestBase: editable courses for a given locale, and courses overall or
 * for one worksite, each returning a bool and a course list through out parameters.
 */
using System.Net;
using RestSharp;
using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestCourse : IRestBase
    {
        bool GetEditableCourses(IRestClient restClient, IAuthenticationToken authenticationToken, string locale, out List<ICourse> courses, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
        bool GetCourses(IRestClient restClient, IAuthenticationToken authenticationToken, out List<ICourse> courses, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
        /// <summary>
        /// worksiteId is nullable, so this overload accepts null as well as an id.
        /// </summary>
        bool GetCourses(IRestClient restClient, IAuthenticationToken authenticationToken, int? worksiteId, out List<ICourse> courses, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
    }
}

/*
 * Declares a REST call that fetches parent courses with a RestSharp client and an authentication
 * token, handing back the list, the HTTP status, its text and any error response as out
 * parameters.
 */
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Net;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestParentCourses : IRestBase
    {
        bool GetParentCourses(IRestClient restClient, IAuthenticationToken authenticationToken,
                                out List<IParentCourse> parentcourses,
                                out HttpStatusCode statusCode,
                                out string statusDescription,
                                out IErrorResponse errorResponse);
    }
}

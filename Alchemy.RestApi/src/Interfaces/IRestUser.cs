/*
 * Declares authenticated REST calls about users: creating an unvalidated user, reading a user,
 * listing active courses and finding users by user id. Each reports the HTTP status, its text and
 * an error response through out parameters.
 */
using Alchemy.RestApi.Models;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Net;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestUser : IRestBase
    {
        bool AddUnValidatedUser(IRestClient restClient, IAuthenticationToken authenticationToken, string firstName, string lastName, string userId, string worksite,
                                out IUser user,
                                out HttpStatusCode statusCode,
                                out string statusDescription,
                                out IErrorResponse errorResponse);
        /// <summary>
        /// GetUser takes no identifier beyond the authentication token.
        /// </summary>
        bool GetUser(IRestClient restClient, IAuthenticationToken authenticationToken,
                                out IUser user,
                                out HttpStatusCode statusCode,
                                out string statusDescription,
                                out IErrorResponse errorResponse);
        /// <summary>
        /// The userid here is an int, while GetUsersByUserId takes a string userId, so the two
        /// identifiers have different types and cannot be swapped. Results come back as concrete
        /// ActiveCourse objects.
        /// </summary>
        bool GetUserActiveCourses(IRestClient restClient, IAuthenticationToken authenticationToken, int userid, out List<ActiveCourse> activeCourseList, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
        /// <summary>
        /// Returns concrete User objects as an IEnumerable, not IUser instances in a List as the
        /// other calls do.
        /// </summary>
        bool GetUsersByUserId(IRestClient restClient, IAuthenticationToken authenticationToken, string userId, out IEnumerable<User> users, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
    }
}

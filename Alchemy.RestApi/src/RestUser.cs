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
    /// Wraps the user endpoints: creating unvalidated users, reading the current user, their active
    /// courses, and looking users up by id.
    /// </summary>
    public sealed class RestUser : RestBase, IRestUser
    {
        /// <summary>
        /// Represents an interface to the Users API
        /// </summary>
        /// <param name="userAgent">The user agent used when requesting data</param>
        public RestUser(string userAgent)
            : base(userAgent)
        {
        }

        /// <summary>
        /// Adds an unvalidated user and returns the created user
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="firstName">The unvalidated user's first name</param>
        /// <param name="lastName">The unvalidated user's last name</param>
        /// <param name="userId">The unique identifier for the unvalidated user</param>
        /// <param name="worksite">The worksite name for the unvalidated user</param>
        /// <param name="user">The user that was created.</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool AddUnValidatedUser(IRestClient restClient, IAuthenticationToken authenticationToken, string firstName, string lastName, string userId, string worksite, out IUser user, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // The user stays null unless a response body is deserialized.
            user = null;
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                // Property names follow the server's snake case JSON field names, so renaming them
                // changes the body that is sent.
                var body = new UnvalidatedUser
                {
                    first_name = firstName,
                    last_name = lastName,
                    user_id = userId,
                    worksite = worksite
                };

                // The new user is posted as the JSON body, and the created user is read back from
                // the response.
                var request = new RestRequest("/users/unvalidated/", Method.Post) { RequestFormat = DataFormat.Json };
                request.AddJsonBody(body);

                // The returned body is read as a single user.
                user = DeserializeResponse(ProcessRequest("/users/unvalidated/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse), typeof(User)) as User;

                // True only means no exception was thrown. A rejected request shows up in the
                // status code and error response.
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as false, and the user is left null.
                Logger.Log(ex, GetType());
                return false;
            }
        }

        /// <summary>
        /// Gets the user the authentication token belongs to
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="user">The user that was requested.</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetUser(IRestClient restClient, IAuthenticationToken authenticationToken, out IUser user, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // The user output is null on failure.
            user = null;
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                // The server decides which user is returned, based on the authentication token
                // sent with the request.
                var request = new RestRequest("/user/", Method.Get) { RequestFormat = DataFormat.Json };
                // If the body is not a user object, the cast gives null and the method still
                // returns true.
                user = DeserializeResponse(ProcessRequest("/user/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse), typeof(User)) as User;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType());
                return false;
            }
        }

        /// <summary>
        /// Gets the user's active courses
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="userid">The user's unique id</param>
        /// <param name="activeCourseList">The user's active courses</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetUserActiveCourses(IRestClient restClient, IAuthenticationToken authenticationToken, int userid, out List<ActiveCourse> activeCourseList, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // Unlike the paged list methods, this list stays null rather than empty when the call
            // fails.
            activeCourseList = null;
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            // The user id is placed in the path. For example, user 42 gives
            // "/users/42/active_courses/".
            var url = $"/users/{userid}/active_courses/";

            try
            {
                // The same key is added twice so the query carries two expand[] values, one for
                // course and one for subscription.
                var field = "expand[]";

                var request = new RestRequest(url, Method.Get) { RequestFormat = DataFormat.Json };
                request.AddQueryParameter(field, "course");
                request.AddQueryParameter(field, "subscription");
                // Archived learning plans are excluded from the subscription data.
                request.AddQueryParameter("subscription.learning_plan.include_archived", "false");
                // The nested field syntax keeps only the listed sub-fields of course and
                // subscription.
                request.AddQueryParameter("fields", "course[name,code,parent[id]],subscription[due_date,learning_plan[translated_names,id]]");

                // Only one page is read; no next link is followed here.
                activeCourseList = DeserializeResponse(ProcessRequest(url, restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse), typeof(List<ActiveCourse>)) as List<ActiveCourse>;

                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType());
                return false;
            }
        }

        /// <summary>
        /// Gets the users with the given user id
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="userId">A <see cref="string"/> that contains the userId to search for</param>
        /// <param name="users">The user(s) that was requested.</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetUsersByUserId(IRestClient restClient, IAuthenticationToken authenticationToken, string userId, out IEnumerable<User> users, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // The users output is null on failure rather than an empty sequence.
            users = null;
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                var request = new RestRequest("/users/", Method.Get) { RequestFormat = DataFormat.Json };
                // The "eq:" prefix asks the server for an exact match on the user id. For example,
                // "u1" is sent as "eq:u1".
                request.AddQueryParameter("user_id", "eq:" + userId);
                // More than one user can match, so the result is read as a list.
                users = DeserializeResponse(ProcessRequest("/users/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse), typeof(List<User>)) as List<User>;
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

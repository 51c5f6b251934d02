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
    /// Wraps the learning plan endpoint. Each call builds its own request, so one instance can be
    /// reused across calls.
    /// </summary>
    public sealed class RestLearningPlans : RestBase, IRestLearningPlans
    {
        /// <summary>
        /// Represents an interface to the Learning Plan API
        /// </summary>
        /// <param name="userAgent">The user agent used when requesting data</param>
        public RestLearningPlans(string userAgent)
            : base(userAgent)
        {
        }

        /// <summary>
        /// Gets a list of learning plans
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="learningPlans">A list of learning plans that may be populated.</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetLearningPlans(IRestClient restClient, IAuthenticationToken authenticationToken, out List<ILearningPlan> learningPlans, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // Passing null for the worksite leaves out the worksite filter, so every plan visible
            // to the player is returned.
            return GetLearningPlans(restClient, authenticationToken, null, out learningPlans, out statusCode, out statusDescription, out errorResponse);
        }

        /// <summary>
        /// Gets a list of learning plans based on the worksiteId
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="worksiteId">The player's worksite id used to include in search</param>
        /// <param name="learningPlans">A list of learning plans that may be populated.</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetLearningPlans(IRestClient restClient, IAuthenticationToken authenticationToken, int? worksiteId, out List<ILearningPlan> learningPlans, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // Every out value is set before the try block, so a caller that gets false still sees
            // an empty list, a default status and an empty error object.
            learningPlans = new List<ILearningPlan>();
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                // This first request carries every filter; later pages are fetched only from the
                // next link the server returns.
                var request = new RestRequest("/learning_plans/", Method.Get) { RequestFormat = DataFormat.Json };

                request.AddQueryParameter("for_player", "true");
                // Requirements are expanded inline so each plan arrives with its requirement
                // objects rather than bare ids.
                request.AddQueryParameter("expand[]", "requirements");
                request.AddQueryParameter("fields", "id,name,code,company_specific,type,fixed_rules,relative_rules,requirements,translated_names,grace_period_days");
                // A large page size keeps the number of round trips small. Any rows beyond it
                // still arrive through the next link loop.
                request.AddQueryParameter("per_page", "1000");
                // The worksite filter is added only when a value is given; without it the query is
                // not narrowed by worksite.
                if (worksiteId.HasValue)
                {
                    request.AddQueryParameter("has_player_worksite", worksiteId.ToString());
                }

                string nextUrl;
                // The status, description and error values are overwritten on each page, so after
                // the loop they describe only the last page fetched.
                learningPlans.AddRange(DeserializeResponse(ProcessRequest("/learning_plans/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse, out nextUrl), typeof(List<LearningPlan>)) as List<LearningPlan>);
                // The loop stops when the server gives no next link, or gives an empty or blank
                // one.
                while (!string.IsNullOrWhiteSpace(nextUrl))
                {
                    // A fresh request is built from the next link alone, so the first page's query
                    // parameters are not added again here.
                    request = new RestRequest(nextUrl, Method.Get) { RequestFormat = DataFormat.Json };
                    learningPlans.AddRange(DeserializeResponse(ProcessRequest("/learning_plans/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse, out nextUrl), typeof(List<LearningPlan>)) as List<LearningPlan>);
                }

                // True means no exception was thrown. A caller should still check the status code
                // and error response.
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into false, so this method does not rethrow to
                // the caller.
                Logger.Log(ex, GetType());
                return false;
            }
        }
    }
}

/*
 * Adds learning plan retrieval to the shared REST contract; each call takes a token from Login and
 * returns success as a bool, with the plans in an out list.
 */
using RestSharp;
using System.Net;
using System.Text.Json;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestLearningPlans : IRestBase
    {
        /// <summary>
        /// Takes no worksite argument, unlike the overload below.
        /// </summary>
        bool GetLearningPlans(IRestClient restClient, IAuthenticationToken authenticationToken, out List<ILearningPlan> learningPlans, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
        /// <summary>
        /// A null worksiteId is allowed.
        /// </summary>
        bool GetLearningPlans(IRestClient restClient, IAuthenticationToken authenticationToken, int? worksiteId, out List<ILearningPlan> learningPlans, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
    }
}

/*
 * Adds to IRestBase a query for evaluations, given an authentication token and a nullable worksite
 * id.
 */
using RestSharp;
using System.Net;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestEvaluation : IRestBase
    {
        bool GetEvaluations(IRestClient restClient, IAuthenticationToken authenticationToken, int? worksiteId, out List<IEvaluation> evaluations, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
    }
}

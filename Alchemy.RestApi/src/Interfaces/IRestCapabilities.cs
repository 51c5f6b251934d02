/*
 * Adds to IRestBase one call that fetches capabilities with an authentication token, returning a
 * bool and the details through out parameters.
 */
using System.Net;
using RestSharp;
using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestCapabilities : IRestBase
    {
        bool GetCapabilities(IRestClient restClient, IAuthenticationToken authenticationToken, out ICapabilities capabilities, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
    }
}

/*
 * Adds two category queries to IRestBase, each needing an authentication token and reporting
 * status and errors through out parameters.
 */
using RestSharp;
using System.Net;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestCategory : IRestBase
    {
        bool GetCategories(IRestClient restClient, IAuthenticationToken authenticationToken, out List<ICategory> categories, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
        /// <summary>
        /// This overload also takes an int id, yet still yields a list of categories.
        /// </summary>
        bool GetCategories(IRestClient restClient, IAuthenticationToken authenticationToken, int id, out List<ICategory> categories, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
    }
}

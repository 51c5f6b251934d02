/*
 * Declares authenticated REST calls for worksites: listing all of them, listing them by name and
 * fetching one by its integer id. The filter argument comes before the token, which differs from
 * the order in the other interfaces.
 */
using RestSharp;
using System.Collections.Generic;
using System.Net;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestWorksite : IRestBase
    {
        bool GetWorksites(IRestClient restClient, IAuthenticationToken authenticationToken,
                        out List<IWorksite> worksites,
                        out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
        /// <summary>
        /// In this overload of GetWorksites the name comes between the client and the token, so
        /// positional callers must keep that order.
        /// </summary>
        bool GetWorksites(IRestClient restClient, string name, IAuthenticationToken authenticationToken,
                        out List<IWorksite> worksites,
                        out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
        /// <summary>
        /// Returns one IWorksite for a non-null int id, although IWorksite.id itself is nullable.
        /// </summary>
        bool GetWorksite(IRestClient restClient, int id, IAuthenticationToken authenticationToken,
                        out IWorksite worksite,
                        out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
    }
}

/*
 * Declares REST calls that read tunables, either all of them or one chosen by its string id.
 * Unlike the other REST interfaces here, neither method takes an authentication token.
 */
using RestSharp;
using System.Collections.Generic;
using System.Net;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestTunables : IRestBase
    {
        bool GetTunables(IRestClient restClient,
            out List<ITunable> tunables,
            out HttpStatusCode statusCode,
            out string statusDescription,
            out IErrorResponse errorResponse);

        /// <summary>
        /// The id is a string, which matches ITunable.id, not an int as in the worksite lookups.
        /// </summary>
        bool GetTunable(IRestClient restClient, string id, out ITunable tunable, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
    }
}

/*
 * Declares a REST call for tests that takes a client, a token and an optional worksite id, and
 * hands back the list with the status, its text and an error response.
 */
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Net;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestTest : IRestBase
    {
        /// <summary>
        /// Because worksiteId is a nullable int, a caller may pass no worksite at all.
        /// </summary>
        bool GetTests(IRestClient restClient, IAuthenticationToken authenticationToken,
                      int? worksiteId,
                out List<ITest> tests,
                out HttpStatusCode statusCode,
                out string statusDescription,
                out IErrorResponse errorResponse);

    }

}

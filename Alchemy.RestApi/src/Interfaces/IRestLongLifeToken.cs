/*
 * Adds to IRestBase a call that, given an authentication token and a LongLifeTokenType, yields an
 * ILongLifeToken with status and error details.
 */
using Alchemy.RestApi.Models;
using RestSharp;
using System.Net;

namespace Alchemy.RestApi.Interfaces
{
    /// <summary>
    /// Rest long life token interface.
    /// </summary>
    public interface IRestLongLifeToken : IRestBase
    {
        bool GetLongLifeToken(IRestClient restClient, IAuthenticationToken authenticationToken, LongLifeTokenType type, out ILongLifeToken longLifeToken, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
    }
}

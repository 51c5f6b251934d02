/*
 * Declares a single employer info query that takes only a rest client, no authentication token,
 * and does not extend IRestBase.
 */
using System.Net;
using Alchemy.RestApi.Models;
using RestSharp;

namespace Alchemy.RestApi.Interfaces;

/// <summary>
/// Rest employer information
/// </summary>
public interface IRestEmployerInfo
{
    bool GetEmployerInfo(IRestClient restClient, out IEmployerInfo employerInfo, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
}

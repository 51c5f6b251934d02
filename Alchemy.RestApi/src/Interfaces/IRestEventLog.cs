/*
 * Adds to IRestBase a call that sends an event log entry with severity, product and message,
 * yielding an IEventLog through an out parameter.
 */
using System.Collections.Generic;
using System.Net;
using RestSharp;
using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestEventLog : IRestBase
    {
        /// <summary>
        /// details is nullable, so callers may pass null when there is nothing extra to record.
        /// </summary>
        bool PostEventLog(IRestClient restClient, IAuthenticationToken authenticationToken, string severity, string product, string message, Dictionary<string,string>? details, out IEventLog eventLog, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
    }
}

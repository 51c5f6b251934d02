/*
 * Reads the employer information from /employer_info/ with no token and deserializes it into a
 * single EmployerInfo, returning false and leaving employerInfo null when the request fails.
 */
using System;
using System.Net;
using Alchemy.Logging;
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using RestSharp;

namespace Alchemy.RestApi
{
    public sealed class RestEmployerInfo :  RestBase, IRestEmployerInfo
    {
        #region Constructors

        public RestEmployerInfo(string userAgent)
            : base(userAgent)
        { }

        #endregion Constructors

        #region EmployerInfo
        /// <summary>
        /// Uses the token-less ProcessRequest overload, so no X-Auth-Token header is sent. The call
        /// works before login.
        /// </summary>
        public bool GetEmployerInfo(IRestClient restClient, out IEmployerInfo employerInfo, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            employerInfo = null;
            statusCode = new HttpStatusCode();
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                var endpoint = "/employer_info/";
                var restRequest = new RestRequest(endpoint, Method.Get)
                {
                    RequestFormat = DataFormat.Json
                };

                string content = ProcessRequest(endpoint, restClient, restRequest, out statusCode, out statusDescription, out errorResponse);

                employerInfo = DeserializeResponse(content, typeof(EmployerInfo)) as EmployerInfo;

                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType(), LoggingLevel.Debug);
                return false;
            }
        }
        #endregion EmployerInfo
    }
}

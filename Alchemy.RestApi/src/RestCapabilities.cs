/*
 * Fetches the capability set for a logged-in session from /capabilities/ and deserializes it into
 * one Capabilities object, reporting success as a bool the same way the base class operations do.
 */
using Alchemy.Logging;
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using RestSharp;
using System;
using System.Net;

namespace Alchemy.RestApi
{
    public sealed class RestCapabilities : RestBase, IRestCapabilities
    {
        #region Constructors

        public RestCapabilities(string userAgent)
            : base(userAgent)
        { }

        #endregion Constructors

        #region Capabilities
        /// <summary>
        /// The token is added to the request by hand and the token-less ProcessRequest overload is
        /// used, so the header is sent only once. A null token throws inside the try, which makes
        /// the method return false.
        /// </summary>
        public bool GetCapabilities(IRestClient restClient, IAuthenticationToken authenticationToken, out ICapabilities capabilities, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            statusCode = new HttpStatusCode();
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();
            capabilities = null;

            try
            {
                const string endpoint = "/capabilities/";
                var restRequest = new RestRequest(endpoint, Method.Get)
                {
                    RequestFormat = DataFormat.Json
                };
                restRequest.AddHeader("X-Auth-Token", authenticationToken.token);

                string content = ProcessRequest(endpoint, restClient, restRequest, out statusCode, out statusDescription, out errorResponse);

                // The "as" cast yields null if deserialization does not produce a Capabilities
                // instance, while the method still returns true.
                capabilities = DeserializeResponse(content, typeof(Capabilities)) as Capabilities;

                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType(), LoggingLevel.Debug);
                return false;
            }
        }
        #endregion Capabilities
    }
}

using Alchemy.Logging;
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using RestSharp;
using System;
using System.Net;

namespace Alchemy.RestApi
{
    /// <summary>
    /// Wraps the long life token endpoint. The token is created by a POST made with the caller's
    /// current authentication token.
    /// </summary>
    public sealed class RestLongLifeToken : RestBase, IRestLongLifeToken
    {
        /// <summary>
        /// Represents an interface to the Long Life API
        /// </summary>
        /// <param name="userAgent">The user agent used when requesting data</param>
        public RestLongLifeToken(string userAgent)
            : base(userAgent)
        {
        }

        /// <summary>
        /// Gets a new long life token
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="type">The type of token</param>
        /// <param name="longLifeToken">A long life token (will be set to null if an error occurs)</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetLongLifeToken(IRestClient restClient, IAuthenticationToken authenticationToken, LongLifeTokenType type, out ILongLifeToken longLifeToken, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // The token starts as null so a failed call never hands back a partial object.
            longLifeToken = null;
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                // The enum name, not its number, is sent as the token type, so renaming an enum
                // member changes the value sent to the server.
                var body = new LongLifeTokenBody
                {
                    type = type.ToString()
                };

                // The body is serialized as JSON. The request path and the first argument passed
                // to ProcessRequest are given separately.
                var request = new RestRequest("/token/", Method.Post) { RequestFormat = DataFormat.Json };
                request.AddJsonBody(body);

                longLifeToken = DeserializeResponse(ProcessRequest("/users/unvalidated/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse), typeof(LongLifeToken)) as LongLifeToken;

                // True is returned even when the response fails to deserialize; in that case the
                // token is left null.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType());
                return false;
            }
        }
    }
}

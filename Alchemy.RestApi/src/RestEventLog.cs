/*
 * Posts one event log entry, made of severity, product, message and a details dictionary, to
 * /event_logs/ and returns the created entry deserialized from the reply. The endpoint string
 * matches the special case in ProcessRequest, so these requests send EventLogApiVersion as the
 * Accept header instead of the default version.
 */
using Alchemy.Logging;
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;

namespace Alchemy.RestApi
{
    public sealed class RestEventLog : RestBase, IRestEventLog
    {
        #region Constructors

        /// <summary>
        /// The argument is passed to the base class as the user agent for every client this
        /// instance creates.
        /// </summary>
        public RestEventLog(string eventLogAgent)
            : base(eventLogAgent)
        { }

        #endregion Constructors

        #region EventLogs

        /// <summary>
        /// Returns true only when the server answers 200 with a non-empty JSON body. A failure
        /// leaves eventLog null and fills the status values from the response.
        /// </summary>
        public bool PostEventLog(
            IRestClient restClient,
            IAuthenticationToken authenticationToken,
            string severity,
            string product,
            string message,
            Dictionary<string, string> details,
            out IEventLog eventLog,
            out HttpStatusCode statusCode,
            out string statusDescription,
            out IErrorResponse errorResponse)
        {
            eventLog = null;
            statusCode = new HttpStatusCode();
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                var postInfo = new EventLog()
                {
                    severity = severity,
                    product = product,
                    message = message,
                    details = details
                };
                // The endpoint must stay exactly "/event_logs/", because ProcessRequest picks the
                // event-log Accept version by exact string comparison.
                const string endpoint = "/event_logs/";
                var restRequest = new RestRequest(endpoint, Method.Post)
                {
                    RequestFormat = DataFormat.Json
                };
                restRequest.AddJsonBody(postInfo);

                string content = ProcessRequest(endpoint, restClient, restRequest, authenticationToken, out statusCode, out statusDescription, out errorResponse);
                eventLog = DeserializeResponse(content, typeof(EventLog)) as EventLog;
                
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType(), LoggingLevel.Debug);
                return false;
            }
        }
        #endregion EventLogs
    }
}

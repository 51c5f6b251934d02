using Alchemy.Logging;
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using RestSharp;
using System;
using System.Net;

namespace Alchemy.RestApi
{
    /// <summary>
    /// Wraps the text to speech endpoint. It returns raw audio bytes, not a JSON model.
    /// </summary>
    public sealed class RestTextToSpeech : RestBase, IRestTextToSpeech
    {
        /// <summary>
        /// Represents an interface to the Text To Speech API
        /// </summary>
        /// <param name="userAgent">The user agent used when requesting data</param>
        public RestTextToSpeech(string userAgent)
            : base(userAgent)
        {
        }

        /// <summary>
        /// Gets a text to speech output that is an Array of bytes
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="textToSynthesize">The text to synthesize</param>
        /// <param name="audioOutput">An array of bytes that returns the requested text to speech</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetTextToSpeech(IRestClient restClient, IAuthenticationToken authenticationToken, ITextToSynthesize textToSynthesize, out byte[] audioOutput, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // set output to null
            audioOutput = null;
            // The audio output stays null unless the request completes without throwing.
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            // create new request with the text to synthesize
            try
            {
                // The text model is posted as the JSON body of the request.
                var request = new RestRequest("/text_to_speech/", Method.Post) { RequestFormat = DataFormat.Json };
                request.AddJsonBody(textToSynthesize);

                // process the request
                audioOutput = ProcessAudioRequest("/translate/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse);

                // True only means no exception was thrown. The audio can still be null or empty,
                // so check the status code.
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false, and the audio output is left null.
                Logger.Log(ex, GetType());
                return false;
            }
        }
    }
}

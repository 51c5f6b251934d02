/*
 * Declares a REST call that sends text and voice settings for synthesis and returns the audio as
 * raw bytes, along with the status, its text and an error response.
 */
using Newtonsoft.Json;
using RestSharp;
using System.Net;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestTextToSpeech : IRestBase
    {
        bool GetTextToSpeech(IRestClient restClient, IAuthenticationToken authenticationToken, ITextToSynthesize textToSynthesize, out byte[] audioOutput, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);
    }
}

/*
 * Declares two authenticated REST calls for translation. One lists the available locales and the
 * other sends text to translate. Each reports the status, its text and an error response through
 * out parameters.
 */
using Newtonsoft.Json;
using RestSharp;
using System.Net;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IRestTranslation : IRestBase
    {
        bool AvailableLocales(IRestClient restClient, IAuthenticationToken authenticationToken, out IAvailableLocales availableLocales, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);

        /// <summary>
        /// translateText carries the from and to values and a list of source strings, and
        /// translatedText holds the list of strings that comes back.
        /// </summary>
        bool GetTranslations(IRestClient restClient, IAuthenticationToken authenticationToken, ITranslateText translateText, 
                                out ITranslatedText translatedText,
                                out HttpStatusCode statusCode, 
                                out string statusDescription, 
                                out IErrorResponse errorResponse);

    }

}

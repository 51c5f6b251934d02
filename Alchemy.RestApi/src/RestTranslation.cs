using Alchemy.Logging;
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using RestSharp;
using System;
using System.Linq;
using System.Net;

namespace Alchemy.RestApi
{
    /// <summary>
    /// Wraps the translation endpoints: translating text and listing the locales that can be
    /// translated.
    /// </summary>
    public sealed class RestTranslation : RestBase, IRestTranslation
    {
        /// <summary>
        /// Represents an interface to the Translation API
        /// </summary>
        /// <param name="userAgent">The user agent used when requesting data</param>
        public RestTranslation(string userAgent)
            : base(userAgent)
        {
        }

        /// <summary>
        /// Gets the requested translation
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="translateText">The Translate Text model</param>
        /// <param name="translatedText">An object, if returned, that contains the translated text; otherwise null</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool GetTranslations(IRestClient restClient, IAuthenticationToken authenticationToken, ITranslateText translateText, out ITranslatedText translatedText, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // The translation output stays null until a response has been deserialized.
            translatedText = null;
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                // The text model is posted as the JSON body of the request.
                var request = new RestRequest("/translate/", Method.Post) { RequestFormat = DataFormat.Json };
                request.AddJsonBody(translateText);

                // Process the request
                translatedText = DeserializeResponse(ProcessRequest("/translate/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse), typeof(TranslatedText)) as TranslatedText;
                // Each returned string is HTML decoded, so escaped entities reach the caller as
                // plain characters. For example, "&amp;" becomes "&".
                translatedText.translated_text = translatedText.translated_text.Select(WebUtility.HtmlDecode).ToList();

                // True is returned only after decoding succeeds. Any exception thrown while
                // decoding ends in false instead.
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged, and the method returns false instead of throwing.
                Logger.Log(ex, GetType());
                return false;
            }
        }

        /// <summary>
        /// Gets all locale codes that can be translated
        /// </summary>
        /// <param name="restClient">The RestClient</param>
        /// <param name="authenticationToken">The authentication token</param>
        /// <param name="availableLocales">An object that contains all available locale codes that can be translated</param>
        /// <param name="statusCode">The status code of the response</param>
        /// <param name="statusDescription">The description of the status code of the response</param>
        /// <param name="errorResponse">Set if the response was an error response or the request produced and exception</param>
        /// <returns>A <see cref="bool"/> where true = successful request, false = something went wrong with the request and there is potentially no valid response.</returns>
        public bool AvailableLocales(IRestClient restClient, IAuthenticationToken authenticationToken, out IAvailableLocales availableLocales, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // The locales output is null when the request fails.
            availableLocales = null;
            statusCode = default(HttpStatusCode);
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                // No query parameters are sent; the full list of locales is returned in a single
                // response.
                var request = new RestRequest("/translate/available_locales/", Method.Get) { RequestFormat = DataFormat.Json };

                availableLocales = DeserializeResponse(ProcessRequest("/translate/available_locales/", restClient, request, authenticationToken, out statusCode, out statusDescription, out errorResponse), typeof(Models.AvailableLocales)) as Models.AvailableLocales;

                // True is returned even when the body does not deserialize; in that case the
                // output is null.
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

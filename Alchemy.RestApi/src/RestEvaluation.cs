/*
 * Lists published, player-targeted evaluations from /evaluations/ with the related course
 * expanded, optionally limited to one worksite. It follows next-page links and collects every page
 * into one list, which keeps the earlier pages even when a later page fails.
 */
using System;
using System.Net;
using Alchemy.Logging;
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using System.Collections.Generic;
using RestSharp;

namespace Alchemy.RestApi
{
    public sealed class RestEvaluation : RestBase, IRestEvaluation
    {
        #region Constructors

        public RestEvaluation(string userAgent)
            : base(userAgent)
        { }

        #endregion Constructors

        #region Evaluations

        /// <summary>
        /// A null worksiteId returns evaluations for all worksites. The out list is always
        /// non-null, though it may hold only part of the data when the method returns false.
        /// </summary>
        public bool GetEvaluations(IRestClient restClient, IAuthenticationToken authenticationToken, int? worksiteId, out List<IEvaluation> evaluations, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            evaluations = new List<IEvaluation>();
            statusCode = new HttpStatusCode();
            statusDescription = string.Empty;
            errorResponse = new ErrorResponse();

            try
            {
                const string endpoint = "/evaluations/";
                var restRequest = new RestRequest(endpoint, Method.Get)
                {
                    RequestFormat = DataFormat.Json
                };
                restRequest.AddQueryParameter("has_target", "player");
                restRequest.AddQueryParameter("has_status", "published");
                // Embeds the related course object in each evaluation instead of returning only
                // its reference.
                restRequest.AddQueryParameter("expand[]", "course");
                restRequest.AddQueryParameter("per_page", "100");

                if (worksiteId != null)
                {
                    restRequest.AddQueryParameter("has_worksite", worksiteId.ToString());
                }

                restRequest.AddQueryParameter("fields", "id,course,status,published_at,archived_at,creator,modifier,created_at,archived_at,question_sections");

                string content = ProcessRequest(endpoint, restClient, restRequest, authenticationToken, out statusCode, out statusDescription, out errorResponse, out string nextLink);

                evaluations.AddRange(DeserializeResponse(content, typeof(List<Evaluation>)) as List<Evaluation>);

                while (!string.IsNullOrWhiteSpace(nextLink))
                {
                    // Page requests carry no parameters of their own; they depend on the path and
                    // query that GetNextWebAddress captured from the Links header.
                    restRequest = new RestRequest(nextLink, Method.Get)
                    {
                        RequestFormat = DataFormat.Json
                    };
                    content = ProcessRequest(endpoint, restClient, restRequest, authenticationToken, out statusCode, out statusDescription, out errorResponse, out nextLink);

                    evaluations.AddRange(DeserializeResponse(content, typeof(List<Evaluation>)) as List<Evaluation>);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, GetType(), LoggingLevel.Debug);
                return false;
            }
        }

        #endregion Evaluations
    }
}

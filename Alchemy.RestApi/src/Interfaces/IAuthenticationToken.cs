/*
 * Holds a login result: the token string, its optional expiry, a nullable password-expired flag,
 * the user and that user's capabilities.
 */
using RestSharp;
using System.Text.Json;
using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IAuthenticationToken
    {
        string token { get; set; }

        DateTime? expires_at { get; set; }

        bool? password_expired { get; set; }

        User user { get; set; }

        Capabilities capabilities { get; set; }
    }
}

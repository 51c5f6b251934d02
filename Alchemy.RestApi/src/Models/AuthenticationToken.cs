/*
 * Holds a token string with an optional expiry time and password-expired flag, plus the User and
 * Capabilities it carries.
 */
using Alchemy.RestApi.Interfaces;
using Newtonsoft.Json;
using System;

namespace Alchemy.RestApi.Models
{
    public sealed class AuthenticationToken : IAuthenticationToken
    {
        public string token { get; set; }
        public DateTime? expires_at { get; set; }
        public bool? password_expired { get; set; }
        public User user { get; set; }
        public Capabilities capabilities { get; set; }
    }
}

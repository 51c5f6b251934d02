/*
 * Holds a username and password pair as plain strings.
 */
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    public sealed class UserAuthentication
    {
        public string username { get; set; }
        public string password { get; set; }
    }
}

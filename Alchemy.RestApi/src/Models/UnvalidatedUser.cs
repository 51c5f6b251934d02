/*
 * Holds four strings: first and last name, user id and worksite, the worksite as plain text rather
 * than a Group.
 */
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    public sealed class UnvalidatedUser
    {
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string user_id { get; set; }
        public string worksite { get; set; }
    }
}

/*
 * Implements IUser as a sealed class of auto-properties covering names, login and contact details,
 * roles, validation and archive state, timezone, worksite and group memberships, and audit dates.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;
using System;

namespace Alchemy.RestApi.Models
{
    /// <summary>
    /// User information for a request.
    /// </summary>
    public sealed class User : IUser
    {
        /// <summary>
        /// A numeric key kept apart from the string user_id.
        /// </summary>
        public int id { get; set; }
        public string username { get; set; }
        public string first_name { get; set; }
        public string middle_name { get; set; }
        public string last_name { get; set; }
        public string user_id { get; set; }
        public List<string> roles { get; set; }
        public string email { get; set; }
        public string position { get; set; }
        public int? validation { get; set; }
        public bool? archived { get; set; }
        public string timezone { get; set; }
        public Address address { get; set; }
        public PhoneNumber phone_number { get; set; }
        /// <summary>
        /// worksite reuses the Group model, and groups holds a list of further Group entries.
        /// </summary>
        public Group worksite { get; set; }
        public List<Group> groups { get; set; }
        public bool? must_change_password { get; set; }
        public DateTime? date_of_termination { get; set; }
        public DateTime? created_at { get; set; }
        public DateTime? modified_at { get; set; }
        /// <summary>
        /// pa_code reuses the Category model.
        /// </summary>
        public Category pa_code { get; set; }
    }
}

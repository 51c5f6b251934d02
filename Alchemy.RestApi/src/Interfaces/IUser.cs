/*
 * Describes a user record exchanged with the REST API: names, roles, contact details, worksite and
 * groups, flags and dates. Nullable value types allow those fields to be null.
 */
using Alchemy.RestApi.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;


namespace Alchemy.RestApi.Interfaces
{
    public interface IUser
    {
        int id { get; set; }
        string username { get; set; }
        string first_name { get; set; }
        string middle_name { get; set; }
        string last_name { get; set; }
        /// <summary>
        /// user_id is a string that is kept apart from the integer id, and
        /// IRestUser.GetUsersByUserId searches by a string argument of this name.
        /// </summary>
        string user_id { get; set; }
        List<string> roles { get; set; }
        string email { get; set; }
        string position { get; set; }
        int? validation { get; set; }
        bool? archived { get; set; }
        string timezone { get; set; }
        Address address { get; set; }
        PhoneNumber phone_number { get; set; }
        /// <summary>
        /// worksite is typed as Group here, not as IWorksite, so it does not carry the worksite
        /// model's fields.
        /// </summary>
        Group worksite { get; set; }
        List<Group> groups { get; set; }
        bool? must_change_password { get; set; }
        DateTime? date_of_termination { get; set; }
        DateTime? created_at { get; set; }
        DateTime? modified_at { get; set; }
        Category pa_code { get; set; }

    }
}

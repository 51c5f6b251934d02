/*
 * Describes a parent course with id, code, name, a nullable company-specific flag, categories,
 * creator and modifier, timestamps and per-locale translated names.
 */
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;
using System;
using Alchemy.RestApi.Models;


namespace Alchemy.RestApi.Interfaces
{
    public interface IParentCourse
    {
        int id { get; set; }

        string code { get; set; }

        string name { get; set; }

        bool? company_specific { get; set; }

        List<Category> categories { get; set; }

        User creator { get; set; }

        User modifier { get; set; }

        DateTime? created_at { get; set; }

        DateTime? modified_at { get; set; }

        List<Translation> translated_names { get; set; }
    }
}

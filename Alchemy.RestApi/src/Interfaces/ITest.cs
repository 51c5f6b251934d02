/*
 * Describes a test from the REST API: its course, status, passing threshold, publish and archive
 * markers, creator, modifier, timestamps and question sections.
 */
using RestSharp;
using System;
using System.Collections.Generic;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces

{
    public interface ITest
    {
        int id {get; set;}
        Course course { get; set; }
        string status { get; set; }
        float? passing_percent { get; set; }
        /// <summary>
        /// published_at and archived_at are strings, while created_at and modified_at are nullable
        /// DateTime values.
        /// </summary>
        string published_at { get; set; }
        string archived_at { get; set; }
        User creator { get; set; }
        User modifier { get; set; }
        DateTime? created_at { get; set; }
        DateTime? modified_at { get; set; }
        List<QuestionSection> question_sections { get; set; }
    }
}

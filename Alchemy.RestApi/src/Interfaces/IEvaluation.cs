/*
 * Describes an evaluation tied to one course, with status, creator, modifier, timestamps and its
 * question sections.
 */
using Alchemy.RestApi.Models;
using System;

namespace Alchemy.RestApi.Interfaces
{
    public interface IEvaluation
    {
        int id { get; set; }
        Course course { get; set; }
        string status { get; set; }
        /// <summary>
        /// Unlike created_at and modified_at, the published and archived times are plain strings,
        /// not DateTime values.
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

/*
 * Implements IEvaluation with plain auto-properties; course nests a full Course and
 * question_sections nests QuestionSection objects that in turn hold Question lists.
 */
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;
using System;

namespace Alchemy.RestApi.Models
{
    public sealed class Evaluation : IEvaluation
    {
        public int id { get; set; }
        public Course course { get; set; }
        public string status { get; set; }
        /// <summary>
        /// published_at and archived_at are strings, so any date parsing is left to the caller.
        /// </summary>
        public string published_at { get; set; }
        public string archived_at { get; set; }
        public User creator { get; set; }
        public User modifier { get; set; }
        public DateTime? created_at { get; set; }
        public DateTime? modified_at { get; set; }
        public List<QuestionSection> question_sections { get; set; }
    }
}

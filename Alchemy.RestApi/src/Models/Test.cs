/*
 * Carries the same properties as Evaluation plus passing_percent, typed float? here where Course
 * uses double?; published and archived times stay strings.
 */
using System;
using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Models
{
    public sealed class Test : ITest
    {
        public int id { get; set; }

        public Course course { get; set; }

        public string status { get; set; }

        public float? passing_percent { get; set; }

        public string published_at { get; set; }

        public string archived_at { get; set; }

        public User creator { get; set; }

        public User modifier { get; set; }

        public DateTime? created_at { get; set; }

        public DateTime? modified_at { get; set; }

        public List<QuestionSection> question_sections { get; set; }

    }

}

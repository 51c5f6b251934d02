/*
 * Implements IQuestion with auto-properties; graded is a non-nullable bool defaulting to false,
 * correct_answer a nullable int and answers a list of Answer items.
 */
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Models
{
    public sealed class Question : IQuestion
    {
        public int? id { get; set; }

        public string type { get; set; }

        public string text { get; set; }

        public int? order { get; set; }

        public bool graded {  get; set; }

        public int? correct_answer { get; set; }

        public User modifier { get; set; }

        public List<Answer> answers { get; set; }
    }
}

/*
 * Implements IQuestionSection; order is a nullable int and questions a list of Question objects,
 * null unless assigned.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;


namespace Alchemy.RestApi.Models
{
    public sealed class QuestionSection : IQuestionSection
    {
        public int? id { get; set; }

        public string name { get; set; }

        public int? order { get; set; }

        public List<Question> questions { get; set; }
    }
}

/*
 * Holds an answer's text with a nullable integer id.
 */
using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Models
{
    public sealed class Answer : IAnswer
    {
        public int? id { get; set; }
        public string text { get; set; }
    }
}

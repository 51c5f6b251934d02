/*
 * Describes a question: optional id and order, its type and text, a graded flag, an optional
 * correct answer number, its modifier and its answer options.
 */
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IQuestion
    {
        int? id { get; set; }

        string type { get; set; }

        string text { get; set;}

        int? order { get; set; }

        bool graded {  get; set; }

        int? correct_answer { get; set; }

        User modifier { get; set; }

        List<Answer> answers { get; set; }
    }
}

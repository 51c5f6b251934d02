/*
 * Names a section of questions, with optional id and order and its list of questions.
 */
using Alchemy.RestApi.Models;
using System.Text.Json.Serialization;


namespace Alchemy.RestApi.Interfaces
{
    public interface IQuestionSection
    {
        int? id { get; set; }

        string name { get; set; }

        int? order { get; set; }

        List<Question> questions { get; set; }
    }
}

/*
 * Describes an answer by an optional numeric id and its text.
 */
namespace Alchemy.RestApi.Interfaces
{
    public interface IAnswer
    {
        int? id { get; set; }

        string text { get; set; }
    }
}

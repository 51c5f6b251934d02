/*
 * Carries an error's string id and its message text.
 */
namespace Alchemy.RestApi.Interfaces
{
    public interface IErrorResponse
    {
        string id { get; set; }
        string message { get; set; }
    }
}

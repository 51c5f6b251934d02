/*
 * Pairs a phone number string with a name label.
 */
namespace Alchemy.RestApi.Interfaces
{
    public interface IPhoneNumber
    {
        string name { get; set; }
        string number { get; set; }
    }
}

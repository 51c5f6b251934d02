/*
 * Holds a single locale string.
 */
namespace Alchemy.RestApi.Interfaces
{
    public interface ILocale
    {
        string locale { get; set; }
    }
}

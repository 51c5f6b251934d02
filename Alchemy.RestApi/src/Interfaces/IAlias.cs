/*
 * Pairs a string identifier with one alternative alias string.
 */
namespace Alchemy.RestApi.Interfaces
{
    public interface IAlias
    {
        string id { get; set; }
        string alias { get; set; }
    }
}

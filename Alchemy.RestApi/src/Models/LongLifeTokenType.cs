/*
 * Lists three long-life token types in lowercase, so calling ToString on a value gives a lowercase
 * name.
 */
namespace Alchemy.RestApi.Models
{
    public enum LongLifeTokenType
    {
        player,
        creator,
        coach
    }
}

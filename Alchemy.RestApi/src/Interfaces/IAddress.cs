/*
 * Describes a named postal address as six string fields, from the two street lines through city,
 * state and zip.
 */
namespace Alchemy.RestApi.Interfaces
{
    public interface IAddress
    {
        string name { get; set; }
        string address1 { get; set; }
        string address2 { get; set; }
        string city { get; set; }
        string state { get; set; }
        string zip { get; set; }
    }
}

/*
 * Identifies an employer by a numeric id and a name.
 */
namespace Alchemy.RestApi.Interfaces
{
    public interface IEmployerInfo
    {
        int id { get; set; }
        string name { get; set; }
    }
}

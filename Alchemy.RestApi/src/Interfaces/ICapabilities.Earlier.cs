/*
 * Groups a numeric id, a Powers object and lists of accessible product and role names.
 */
using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface ICapabilities
    {
        int id { get; set; }
        Powers powers { get; set; }
        List<string> accessible_products { get; set; }
        List<string> accessible_roles { get; set; }
    }
}

/*
 * Defines a capabilities record: an integer id, a Powers value, and lists of accessible products
 * and roles.
 */
using Alchemy.RestApi.Models;
using System.Collections.Generic;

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

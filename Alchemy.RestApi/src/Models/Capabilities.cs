/*
 * Concrete ICapabilities holding an id, Powers, and the accessible product and role lists, carried
 * inside AuthenticationToken.
 */
using Alchemy.RestApi.Interfaces;
using System.Collections.Generic;

namespace Alchemy.RestApi.Models
{
    public sealed class Capabilities : ICapabilities
    {
        public int id { get; set; }
        public Powers powers { get; set; }
        public List<string> accessible_products { get; set; }
        public List<string> accessible_roles { get; set; }
    }
}

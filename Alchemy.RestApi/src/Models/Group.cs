using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    /// <summary>
    /// Group information for a request.
    /// </summary>
    public sealed class Group : IGroup
    {
        /// <summary>
        /// Also used as a user's worksite and in a subscription, where only id, type and name are
        /// carried.
        /// </summary>
        public int id { get; set; }
        public string type { get; set; }
        public string name { get; set; }
    }
}

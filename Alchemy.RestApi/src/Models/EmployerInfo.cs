using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Models
{
    /// <summary>
    /// Employer information for a request.
    /// </summary>
    public sealed class EmployerInfo : IEmployerInfo
    {
        /// <summary>
        /// Matches IEmployerInfo, which IRestEmployerInfo hands back without an authentication
        /// token.
        /// </summary>
        public int id { get; set; }
        public string name { get; set; }
    }
}

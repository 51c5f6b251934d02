/*
 * Implements IPowers with fourteen string lists, one per area from admins to users, none
 * initialized, so each stays null unless assigned.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    public sealed class Powers : IPowers
    {
        public List<string> admins { get; set; }

        public List<string> categories { get; set; }

        public List<string> courses { get; set; }

        public List<string> enrollments { get; set; }

        public List<string> evaluations { get; set; }

        public List<string> groups { get; set; }

        public List<string> learning_plans { get; set; }

        public List<string> observations { get; set; }

        public List<string> reports { get; set; }

        /// <summary>
        /// Kept as its own list, separate from reports.
        /// </summary>
        public List<string> advanced_reporting { get; set; }

        public List<string> system { get; set; }

        public List<string> tests { get; set; }

        public List<string> transcripts { get; set; }

        /// <summary>
        /// Lookups must test each list for null before calling Contains.
        /// </summary>
        public List<string> users { get; set; }
    }
}

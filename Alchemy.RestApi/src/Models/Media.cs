/*
 * Implements IMedia with auto-properties; id, size and upload_date are nullable, so each may be
 * absent, and the string fields stay null unless assigned.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;
using System;

namespace Alchemy.RestApi.Models
{
    public sealed class Media : IMedia
    {
        public int? id { get; set; }
        public string name { get; set; }
        public double? size { get; set; }
        public string hash { get; set; }
        public DateTime? upload_date { get; set; }
        public string url { get; set; }
        public string launch_file { get; set; }
        public string type { get; set; }
    }
}

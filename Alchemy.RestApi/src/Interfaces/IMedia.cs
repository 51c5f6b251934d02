/*
 * Describes a media item: optional id and size, name, hash, optional upload date, URL, launch file
 * and type.
 */
using System;

namespace Alchemy.RestApi.Interfaces
{
    public interface IMedia
    {
        int? id { get; set; }
        string name { get; set; }
        double? size { get; set; }
        string hash { get; set; }
        DateTime? upload_date { get; set; }
        string url { get; set; }
        string launch_file { get; set; }
        string type { get; set; }
    }
}

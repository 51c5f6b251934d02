/*
 * Describes the file behind a course, with its size, hash and upload date held as strings, plus
 * its URL and launch file, tied by CourseID to its Course.
 */
using System;

namespace Alchemy.Player.Domain
{
    public class CourseFile
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Size { get; set; }
        public string Hash { get; set; }
        public string UploadDate { get; set; }
        public string Url { get; set; }
        public string LaunchFile { get; set; }
        public string Type { get; set; }
        public string CourseID { get; set; }

        public virtual Course Course { get; set; }
    }
}

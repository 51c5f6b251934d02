/*
 * Describes a course by its text metadata, one attached file and its links to playlists, tests and
 * a parent. The constructor sets CourseFiles to an empty CourseFile and both collections to empty
 * HashSets, so a new instance never starts with them null.
 */
using System;
using System.Collections.Generic;

namespace Alchemy.Player.Domain
{
    public class Course
    {
        public Course()
        {
            CourseFiles = new CourseFile();
            IsInPlaylist = new HashSet<IsInPlaylist>();
            Tests = new HashSet<Test>();
        }

        public string Type { get; set; }
        public string CourseID { get; set; }
        public string Name { get; set; }
        public string Locales { get; set; }
        public string Duration { get; set; }
        public string PassingPercentage { get; set; }
        public string ReleaseNotes { get; set; }
        public string Version { get; set; }
        public long? IsCompanySpecific { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// ParentId (long?) and ParentID (int?) differ only in letter case, and C# treats them as
        /// two separate properties that do not sync with each other.
        /// </summary>
        public long? ParentId { get; set; }
        public string Description { get; set; }
        public string Competencies { get; set; }
        public long? Enabled { get; set; }

        /// <summary>
        /// A single CourseFile, not a collection despite the plural name; CourseFile.Course points
        /// back here.
        /// </summary>
        public CourseFile CourseFiles { get; set; }

        public virtual ICollection<IsInPlaylist> IsInPlaylist { get; set; }

        public virtual ICollection<Test> Tests { get; set; }

        public virtual Parent Parent { get; set; }
        public int? ParentID { get; set; }
    }
}

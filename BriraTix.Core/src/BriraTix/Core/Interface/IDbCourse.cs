/*
 * Describes a course record in the local database. It holds catalogue metadata, file details used
 * for downloading and hashing, and UI-facing state such as status images and download progress. A
 * record can be filled from a player domain Course, or the interface can persist a batch of REST
 * API courses.
 */
using System;
using System.Collections.Generic;

using Alchemy.Player.Domain;
using Alchemy.RestApi.Interfaces;

namespace BriraTix.Core.Interface
{
    public interface IDbCourse
    {
        string CourseID { get; set; }
        string Category { get; set; }
        string LocalizedCategory { get; set; }
        string FileName { get; set; }
        string Name { get; set; }
        string Type { get; set; }
        /// <summary>
        /// Several values that look numeric, such as Duration and PassingPercentage, are stored as
        /// strings.
        /// </summary>
        string Duration { get; set; }
        string Locales { get; set; }
        string LocaleName { get; set; }
        string Url { get; set; }
        string FileHash { get; set; }
        /// <summary>
        /// FileSize and FileDownloadProgress are doubles.
        /// </summary>
        double FileSize { get; set; }
        /// <summary>
        /// FileUploadDate is a DateTime, and FileUpdateDateDisplay holds a separate string for
        /// display.
        /// </summary>
        DateTime FileUploadDate { get; set; }
        DateTime FileRequestTimestamp { get; set; }
        string LaunchFile { get; set; }
        bool FileDownloaded { get; set; }
        bool FileSelectedToDownload { get; set; }
        bool FileIsDownloading { get; set; }
        double FileDownloadProgress { get; set; }
        string StatusImage { get; set; }
        string CompleteImageVisible { get; set; }
        string PassingPercentage { get; set; }
        string ParentName { get; set; }
        string ReleaseNotes { get; set; }
        string Version { get; set; }
        bool Enabled { get; set; }
        string Description { get; set; }
        string Competencies { get; set; }
        void PopulateFromEntity(Course c);
        void SaveToDb(IEnumerable<ICourse> courses);
        string FileUpdateDateDisplay { get; set; }
        bool IsHidden { get; set; }
        bool ExcludeFromUpdateStatusFileCounts { get; set; }
        bool ExistingFileDownloadContinue { get; set; }
        bool IsAutomaticDownload { get; set; }
        bool IsDownloadedWithUpdateAvailable { get; set; }
    }
}

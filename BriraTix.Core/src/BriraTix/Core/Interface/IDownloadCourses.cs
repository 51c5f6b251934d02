/*
 * Declares downloading courses, with or without a BackgroundWorker by reference, and stopping
 * downloads. It also declares getter and setter pairs for two flags: downloading the course list
 * and writing it to the database.
 */
using System.ComponentModel;

namespace BriraTix.Core.Interface
{
    public interface IDownloadCourses : IWebServiceBase
    {
        bool GetCourses(ref BackgroundWorker backgroundWorker);
        bool IsDownloadingCourses();
        void StopDownloads();
        bool GetCourses();
        bool GetIsDownloadingCourseList();
        void SetIsDownloadingCourseList(bool value);
        bool GetIsWritingCourseListToDb();
        void SetIsWritingCourseListToDb(bool value);
    }
}

/*
 * Declares the calls that drive a course in a web view: loading pages and course data, starting,
 * pausing and stopping play, and adding users, answers and interaction completion. Most calls
 * return bool. GetCurrentCourseState returns a nullable state and StopCourse returns an object.
 */
using Alchemy.WebView.Models;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Drives the course player inside the web view.
    /// </summary>
    public interface IWebViewControlService
    {
        bool UnPauseCourse();
        bool UpdateUser(string userId, UserPropertiesModel userPropertiesModel);

        bool LoadSitePage(string templatesPath);
        bool LoadBlankPage(Alchemy.WebView.Models.CourseStateModel.CourseState courseState);
        bool StartCourse();
        /// <summary>
        /// Shares playMode, passingPercentage, activityBarUserFormat, showSkip, debugMode and
        /// uiLocale with LoadCourse. It takes text, an id and a local font path instead of a course
        /// base path and course data.
        /// </summary>
        bool LoadCompanySpecific(string text, string locale, string id, string templatesPath, string manifestPath,
            Alchemy.WebView.Infrastructure.InteractionContexts playMode, int passingPercentage,
            Alchemy.WebView.Infrastructure.ActivityBarContexts activityBarUserFormat, bool showSkip, bool debugMode,
            string uiLocale, string localFontPath);
        /// <summary>
        /// Nullable, so callers must check for a missing state before reading it.
        /// </summary>
        Alchemy.WebView.Models.CourseStateModel.CourseState? GetCurrentCourseState();
        bool PlayCourse();
        bool PauseCourse();
        /// <summary>
        /// This is the only call returning object, so the result's shape is left to the
        /// implementation.
        /// </summary>
        object StopCourse();
        bool AddRemoteAnswer(string userid, string answer, System.DateTime responseTime, string batteryLevel);
        bool GetCourseData();
        bool AddUser(string userId, string firstName, string lastName, string remoteId);
        bool InteractionComplete();
        /// <summary>
        /// Nullable ints and bools such as remediationCount and gameShowEnabled accept null, so
        /// callers can leave those options unset.
        /// </summary>
        bool LoadCourse(string courseLocale, string templatesPath, string courseBasePath, string manifestPath, string courseData,
            Alchemy.WebView.Infrastructure.InteractionContexts playMode, int passingPercentage,
            Alchemy.WebView.Infrastructure.ActivityBarContexts activityBarUserFormat, bool showSkip, bool debugMode,
            string videoUrl, bool captionsEnabled, int? remediationCount, bool? gameShowEnabled, bool? remediationPrevention,
            bool? audienceResponse, bool? audienceResponseAutoClose, int? audienceResponseAutoCloseInterval, string subLocale,
            string uiLocale, bool isCreator, bool isPlaybook, bool isPreviewer, string primaryCourseVersion,
            string subtitleCourseVersion, string localFilePath);
    }
}

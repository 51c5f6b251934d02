/*
 * Contract for reading and replacing stored course data: courses, their files, categories with
 * translations, and translated parent names. Lookups by id, by id prefix or by filter return
 * Course or CourseFile objects, while the bulk methods delete every row of a kind or add whole
 * sets.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain.Interfaces.Repositories
{
    public interface ICourseRepository
    {
        string GetTranslatedCategoryByName(string locale, string categoryName);

        string GetTranslatedParentName(string locale, string courseId);

        /// <summary>
        /// Both locale arguments default to empty strings, so callers may pass only courseId.
        /// </summary>
        string GetCourseName(string courseId, string courseLocale = "", string alternateCourseLocale = "");

        Course GetCourse(string courseId);

        Course GetTestCourse(string courseId);

        Course GetTestCoursePlusQuestionAndAnswer(string courseId);

        IEnumerable<Course> GetAllDownloadedPlaybookCourses();

        IEnumerable<Course> GetAllNonTestCourses();

        /// <summary>
        /// Returns a single Course for the prefix, whereas GetAllCoursesIdStartsWith returns a
        /// sequence of every match.
        /// </summary>
        Course GetCourseIdStartsWith(string startWith);

        IEnumerable<Course> GetAllCoursesIdStartsWith(string startWith);

        string GetPathOfTheCourse(string courseId);

        CourseFile GetCourseFile(string courseId);

        List<Course> GetFilteredCoursesFromDb();

        void DeleteAllCategoriesIncludingTranslations();

        void AddCategoriesIncludingTranslations(IEnumerable<CourseCategory> categories);

        IEnumerable<Course> GetCreatorCoursesWithNameNotEmpty();

        void SetLaunchFileToFirstCourseFile(string launchFile, string courseId);

        void DeleteAllCourses();
        void DeleteAllCourseFiles();

        void AddCoursesIncludeFiles(IEnumerable<Course> courses);

        IEnumerable<string> GetAllCourseIds();

        void HandleExistingCourses(List<Course> downloadedCourses);

        /// <summary>
        /// Its parameters are the same four fields DownloadedCourses holds, with isCompanySpecific
        /// as an int.
        /// </summary>
        void HandleNewCourseDownloaded(string courseId, string name, int isCompanySpecific, string type);

        IEnumerable<Course> GetDownloadedCourses();

        void HandleDeletedCourses(List<Course> coursesThatHaveBeenDeleted);
    }
}

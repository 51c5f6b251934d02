/*
 * Holds the relative URL paths of the REST API as string constants. Each path starts and ends with
 * a slash, so every request builder uses the same spelling for a resource.
 */
namespace Alchemy.RestApi.Models
{
    public static class Endpoints
    {
        public const string LoginKey = @"/login/";
        public const string LogoutKey = @"/logout/";
        public const string TranslateKey = @"/translate/";
        /// <summary>
        /// This path sits under TranslateKey, but it is written out in full rather than built from
        /// that constant.
        /// </summary>
        public const string TranslateAvailableLocales = @"/translate/available_locales/";
        public const string UserKey = @"/user/";
        public const string UsersKey = @"/users/";
        /// <summary>
        /// This is a sub-path of UsersKey, written out in full.
        /// </summary>
        public const string UsersUnvalidatedKey = @"/users/unvalidated/";
        public const string CoursesKey = @"/courses/";
        public const string EvaluationsKey = @"/evaluations/";
        public const string TestsKey = @"/tests/";
        public const string WorksitesKey = @"/worksites/";
        public const string CapabilitiesKey = @"/capabilities/";
        public const string CategoriesKey = @"/categories/";
        public const string ParentCoursesKey = @"/parent_courses/";
        public const string LearningPlansKey = @"/learning_plans/";
        public const string EventLogsKey = @"/event_logs/";
        /// <summary>
        /// The tunables constant points at the configs path, so its name and its path differ.
        /// </summary>
        public const string TunablesKey = @"/configs/";
        public const string TokenKey = @"/token/";
        public const string EmployerInfoKey = @"/employer_info/";
        /// <summary>
        /// Unlike most entries, this constant and TranslateAvailableLocales have no Key suffix.
        /// </summary>
        public const string TextToSpeech = @"/text_to_speech/";
    }
}

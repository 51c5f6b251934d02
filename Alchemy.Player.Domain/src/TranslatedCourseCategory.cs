/*
 * A category name in one locale, tied by CourseCategoryId to the CourseCategory it translates.
 */
namespace Alchemy.Player.Domain
{
    public class TranslatedCourseCategory
    {
        public long Id { get; set; }
        public long CourseCategoryId { get; set; }
        public string Locale { get; set; }
        public string Name { get; set; }

        public virtual CourseCategory CourseCategory { get; set; }
    }
}

/*
 * Names a course category with an optional sort Order and its per-locale names, which sit in a
 * HashSet the constructor creates empty.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain
{
    public class CourseCategory
    {
        public CourseCategory()
        {
            TranslatedCourseCategories = new HashSet<TranslatedCourseCategory>();
        }

        public long Id { get; set; }
        public string Name { get; set; }
        public long? Order { get; set; }

        public virtual ICollection<TranslatedCourseCategory> TranslatedCourseCategories { get; set; }
    }
}

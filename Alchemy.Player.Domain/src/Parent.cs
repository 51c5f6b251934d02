/*
 * Groups courses under a code and name, and is also the target of learning plan requirements and
 * per-locale names. The constructor creates all three collections empty, and Course links back
 * through Course.Parent.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain
{
    public class Parent
    {
        public Parent()
        {
            Courses = new HashSet<Course>();
            LearningPlanRequirements = new HashSet<LearningPlanRequirements>();
            TranslatedParents = new HashSet<TranslatedParents>();
        }

        /// <summary>
        /// A long here, while Course carries both ParentID as int? and ParentId as long?.
        /// </summary>
        public long ParentID { get; set; }
        public string ParentCode { get; set; }
        public string ParentName { get; set; }
        public long? IsCompanySpecific { get; set; }

        public virtual ICollection<Course> Courses { get; set; }
        public virtual ICollection<LearningPlanRequirements> LearningPlanRequirements { get; set; }
        public virtual ICollection<TranslatedParents> TranslatedParents { get; set; }
    }
}

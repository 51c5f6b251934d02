/*
 * Plain settable assignment record behind IAssignmentItem, with a factory for empty instances.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Kiosk.Model
{
    public class AssignmentItem : IAssignmentItem
    {
        public AssignmentItem()
        {
        }
        public IMenuCourseItem MenuCourseItem { get; set; }
        public string LearningPlanName { get; set; }
        public string LearningPlanDueDate { get; set; }
        public int? Priority { get; set; }

        /// <summary>
        /// Returns a new empty instance with all properties null, not a copy of this one.
        /// </summary>
        public IAssignmentItem Create()
        {
            return new AssignmentItem();
        }
    }
}

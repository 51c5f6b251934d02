/*
 * Learning-plan assignment wrapping a menu course item, with an optional priority and a Create
 * factory.
 */
namespace BriraTix.Core.Interface;

public interface IAssignmentItem
{
    string LearningPlanName { get; set; }
    string LearningPlanDueDate { get; set; }
    IMenuCourseItem MenuCourseItem { get; set; }
    IAssignmentItem Create();
    int? Priority { get; set; }
}

/*
 * Three parameterless actions of the my-courses view model, callable by other code.
 */
using System.Windows;

namespace BriraTix.Core.Interface
{
    public interface IMyCoursesViewModel
    {
        void LastCourse();
        void ClearAndLogout();
        void SetAllCoursesItems();
    }
}

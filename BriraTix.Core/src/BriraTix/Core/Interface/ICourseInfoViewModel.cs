/*
 * Course info view-model contract: the selected menu course and an enroll command.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface;

public interface ICourseInfoViewModel
{
    ICommand EnrollCourseCommand { get; }
    IMenuCourseItem CourseSelected { get; set; }
}

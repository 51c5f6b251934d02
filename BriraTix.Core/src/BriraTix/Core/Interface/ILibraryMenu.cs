/*
 * Declares loading a list of menu course items into the library menu.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    public interface ILibraryMenu
    {
        void LoadCourses(IList<IMenuCourseItem> menuCourseList);
    }
}

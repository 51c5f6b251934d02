/*
 * Updates course registrations from a sequence of course IDs.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    public interface IPlaybookCourseRegistrar
    {
        void UpdateCourseRegistrations(IEnumerable<string> courseIdsToRegister);
    }
}

/*
 * Declares one operation that updates course registrations from a sequence of course ID strings.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    public interface ICreatorCourseRegistrar
    {
        void UpdateCourseRegistrations(IEnumerable<string> courseIdsToRegister);
    }
}

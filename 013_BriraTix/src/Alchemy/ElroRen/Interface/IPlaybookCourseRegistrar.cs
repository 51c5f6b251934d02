using System.Collections.Generic;

namespace Alchemy.ElroRen.Interface
{
    public interface IPlaybookCourseRegistrar
    {
        /// <summary>
        /// Receives only course ids, not course items.
        /// </summary>
        void UpdateCourseRegistrations(IEnumerable<string> courseIdsToRegister);
    }
}

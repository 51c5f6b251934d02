using System.Collections.Generic;

namespace BriraTix.Core.Interface;

/// <summary>
/// This interface provides a mechanism to communicate with the course registrar service 
/// </summary>
public interface IAlchemyCourseRegistrar
{ 
    /// <summary>
    /// This method informs the registrar which courses are to be registered
    /// </summary>
    /// <param name="courseIdsToRegister">This value is enumerated of course ids to be passed into the registrar</param>
    /// <remarks>
    /// Pasing a null value will result in the previous setting to remain.
    /// Passing an empty list will remove all enrolled courses from the registrar
    /// </remarks>
    void UpdateCourseRegistrations(IEnumerable<string> courseIdsToRegister);
}

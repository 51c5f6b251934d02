using Alchemy.Player.Domain;

namespace BriraTix.Core.Interface;

/// <summary>
/// The ICourseData interface provides a means to transform between the Test/Evaluation legacy Course object and one used by the new Domain Data Connectors
/// </summary>
public interface ICourseData
{
    /// <param name="testEvalData">The Legacy IDatabase object</param>
    /// <param name="testType">The type of test or evaluation</param>
    /// <returns>returns the converted course data as a string</returns>
    string GetTestEvalCourseData(Course testEvalData, string testType);
}

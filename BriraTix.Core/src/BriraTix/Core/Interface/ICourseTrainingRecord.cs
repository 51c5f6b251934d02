/*
 * Declares the contract for building a training record from a course report and playback state,
 * turning it into XML elements and writing that XML out. Most of the element builders come in
 * pairs, one named for BiCreator and one for TestEval or Other courses, and each returns its own
 * XElement fragment. Grading is handled separately: CalculateUserGradeStatus returns a grade
 * string, and TriggerPassFailEvent takes a grade string.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.WebView.Models;

namespace BriraTix.Core.Interface
{
    public interface ICourseTrainingRecord
    {
        /// <summary>
        /// Takes the playback list with an index into it, the end-of-course status, flags for
        /// overwriting the user score and sending answers, the facilitator, the course repository,
        /// the locales list and the play mode.
        /// </summary>
        ITrainingRecord BuildTrainingRecord(CourseReportModel courseReport, IList<IPlylist> coursePlaybackList, int currentPlaybackIndex, EndOfCourseStatus status, bool overWriteUserScore, bool biSendAnswers, IDbUser facilitator, ICourseRepository courseRepository, ObservableCollection<KeyValuePair<string, string>> localeslist, string playmode);
        void CreateXmlAndWriteTrainingRecord(EndOfCourseStatus status, XElement tr);
        XElement CreateTrainingRecordElements(ITrainingRecord trainingRecord);
        /// <summary>
        /// Every course detail, including the date and the question count, is passed as a string,
        /// and the locales come as a non-generic ArrayList.
        /// </summary>
        XElement TrainingRecord_CourseInfo_BiCreator(string name, string code, string version, string date, string author, string questionCount, System.Collections.ArrayList locales);
        XElement TrainingRecord_CourseInfo_Other(string name, string code);
        XElement TrainingRecord_StudentAssessment_BiCreator(List<UserAnswerModel> userAnswers, List<ReportQuestionGroupModel> questionGroups);
        XElement TrainingRecord_StudentAssessment_TestEval(List<UserAnswerModel> userAnswers, List<ReportQuestionGroupModel> questionGroups, string testId);
        XElement TrainingRecord_AssessmentQuestions_BiCreator(List<ReportQuestionGroupModel> questionGroups, bool biSendAnswers);
        XElement TrainingRecord_AssessmentQuestions_TestEval(List<ReportQuestionGroupModel> questionGroups, string testType);
        /// <summary>
        /// The test, the status and the overwrite flag are all passed in, so the grade can depend
        /// on more than the user's own answers.
        /// </summary>
        string CalculateUserGradeStatus(UserModel user, string courseTypeUpCase, EndOfCourseStatus status, Alchemy.Player.Domain.Test test, bool overWriteUserScore);
        void TriggerPassFailEvent(string grade);
    }
}

/*
 * A collection of enrolled users that raises change notifications and adds session operations.
 * These include adding BI questions and answers by remote, grading, checking who has answered,
 * scoring users, and tracking game wins to pick a winner.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace BriraTix.Core.Interface
{
    public interface IEnrolledUserList : IEnumerable<IEnrolledUser>, INotifyCollectionChanged
    {
        string PlayerViewBarChartBlueText { get; }
        void ResetUsersEnrolledData();
        void StartScoreTimers();
        void AddBIQuestionToUsers(int numoffeedbacks, bool graded);
        /// <summary>
        /// Answers are keyed by a remote number string, a question number and an attempt number,
        /// and grading and the all-answered check use the same question and attempt pair.
        /// </summary>
        void AddBIAnswerToUser(string useranswer, string remotenum, int qnum, int currenttry);
        void GradeUsersBiAnswer(string correctanswer, int qnum, int currenttry, bool lastAttempt, string questionText, bool simulated = false);
        bool AllUsersBIAnswered(int qnum, int currenttry);
        bool CheckIfAllQuestionsAnswered();
        bool AllUsersBIAnsweredCorrect(int qnum, bool remediationPreventionEnabled);
        bool CourseHasQuestions();
        void ScoreUsers();
        void ResetGameNotAnsweredStatus();
        IEnrolledUser GetGameWinner();
        void AddWinToUser(string remotenum, bool correct);
        void RemoveAt(int index);
        void Clear();
        int Count { get; }
        void Add(IEnrolledUser user);
        IEnrolledUser this[int index] { get; }
    }
}

/*
 * Describes one enrolled user's state: identity and remote, active and passing flags with a pass
 * threshold, game wins, per-question flags, timing and a list of answer data. ResetUserData resets
 * this data for the user.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace BriraTix.Core.Interface
{
    public interface IEnrolledUser
    {
        bool EnrolledInCp { get; set; }
        List<IBiAnswerData> BiAnswerList { get; set; }
        bool Active { get; set; }
        bool Passing { get; set; }
        string FirstName { get; set; }
        int GameWins { get; set; }
        bool GameQuestionNotAnswered { get; set; }
        int PassThreshold { get; set; }
        bool CurrentQuestionResponseIsCorrect { get; set; }
        string Id { get; set; }
        string LastName { get; set; }
        string FullName { get; }
        string Remote { get; set; }
        string RemoteBattery { get; set; }
        /// <summary>
        /// SinceLastQuestion is a Stopwatch object, and ScoredTime is a separate long value kept
        /// beside it.
        /// </summary>
        Stopwatch SinceLastQuestion { get; set; }
        long ScoredTime { get; set; }
        bool UserActive { get; set; }
        bool QuestionSequenceComplete { get; set; }
        void ResetUserData();
    }
}

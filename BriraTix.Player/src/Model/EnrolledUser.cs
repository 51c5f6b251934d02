/*
 * Tracks one enrolled participant's identity, remote device and per-course scoring state, and
 * raises change notifications for Remote and UserActive. The constructor and ResetUserData set the
 * same defaults, except that a reset keeps Id, the names, Remote, RemoteBattery and Active, and
 * also zeroes ScoredTime and stops the stopwatch.
 */
using System.Collections.Generic;
using System.Diagnostics;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.Player.Model;
public class EnrolledUser : ObservableObject, IEnrolledUser
{
    public EnrolledUser()
    {
        BiAnswerList = new List<IBiAnswerData>();
        Active = true;
        Passing = true;
        GameWins = 0;
        GameQuestionNotAnswered = true;
        PassThreshold = 0;
        QuestionSequenceComplete = false;
        CurrentQuestionResponseIsCorrect = true;
        SinceLastQuestion = new Stopwatch();
        EnrolledInCp = false;
    }

    public bool QuestionSequenceComplete { get; set; }
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    /// <summary>
    /// Computed on every read as last name, comma, first name; null parts become empty, leaving ",
    /// ".
    /// </summary>
    public string FullName => LastName + ", " + FirstName;

    private string _remote = string.Empty;
    public string Remote
    {
        get => _remote;
        set
        {
            _remote = value;
            // The change event is raised on every set, even when the value is unchanged, unlike
            // UserActive.
            RaisePropertyChanged("Remote");
        }
    }

    public bool EnrolledInCp { get; set; }
    public string RemoteBattery { get; set; }
    public Stopwatch SinceLastQuestion { get; set; }
    public long ScoredTime { get; set; }
    public List<IBiAnswerData> BiAnswerList { get; set; }
    public bool Active { get; set; }
    public int GameWins { get; set; }
    public bool GameQuestionNotAnswered { get; set; }
    public bool Passing { get; set; }

    public void ResetUserData()
    {
        BiAnswerList.Clear();
        Passing = true;
        GameWins = 0;
        GameQuestionNotAnswered = true;
        PassThreshold = 0;
        QuestionSequenceComplete = false;
        CurrentQuestionResponseIsCorrect = true;
        ScoredTime = 0;
        SinceLastQuestion.Stop();
        // Stop followed by Reset leaves the stopwatch at zero and not running; nothing here
        // restarts it.
        SinceLastQuestion.Reset();
        EnrolledInCp = false;
    }

    /// <summary>
    /// A notifying view over Active; setting Active directly raises no change event.
    /// </summary>
    public bool UserActive
    {
        get => Active;
        set
        {
            // Equal values return early, so no redundant notification is raised.
            if (value.Equals(Active))
            {
                return;
            }
            Active = value;
            RaisePropertyChanged("UserActive");
        }
    }

    public int PassThreshold { get; set; }
    public bool CurrentQuestionResponseIsCorrect { get; set; }
}

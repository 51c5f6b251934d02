/*
 * Holds one user's identity and the questions they answered wrong. The display name and the miss
 * count are computed from the stored fields on each read.
 */
namespace Alchemy.RealTimeFeedback.Model;

using System.Collections.ObjectModel;

public class FacilitatorUser
{
    public FacilitatorUser(string id, string firstName, string lastName)
    {
        UserId = id;
        FirstName = firstName;
        LastName = lastName;
    }
    public string UserId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }

    /// <summary>
    /// For example, LastName "B" and FirstName "A" give "B, A".
    /// </summary>
    public string FullName => LastName + ", " + FirstName;
    public int NumMissed => MissedQuestions.Count;
    public ObservableCollection<MissedQuestion> MissedQuestions { get; set; } = new ObservableCollection<MissedQuestion>();
}

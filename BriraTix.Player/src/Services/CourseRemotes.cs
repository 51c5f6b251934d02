/*
 * Turns a clicker event into player terms. The remote's id and answer are mapped to friendly
 * numbers through the model's code file object, and multiple-choice answers from 12-button
 * clickers are shifted down. The friendly remote is then matched to an active enrolled user, whose
 * battery reading is updated.
 */
using System.Linq;
using BriraTix.Core.Interface;
namespace BriraTix.Player.Services
{
    public class CourseRemotes: ICourseRemotes
    {
        public void GetRemoteFriendlys(IRemotesModel remotesModel,IRemote_Answer remote,out int friendlyRemote,out int friendlyAnswer)
        {
            friendlyRemote = remotesModel.CodeFileObject.getFriendly(remotesModel.CodeFileObject.RL, remote.RemoteID);
            friendlyAnswer = remotesModel.CodeFileObject.getFriendlyAnswer(remote.RemoteAnswer);
        }

        public int PossibleResetFriendlyAnswer(InteractionResponseType responseType, string clickerType, int friendlyAnswer)
        {
            if (responseType != InteractionResponseType.Multiple)
            {
                return friendlyAnswer;
            }
            // Only multiple-choice answers are shifted. On clicker type 12, a friendly answer of 5
            // becomes 1.
            if (clickerType == "12") //if ClickerType is 12-buttons, resettingthe answer chooice to 1,2,3,4,etc instead of 5,6,etc
            {
                friendlyAnswer = friendlyAnswer - 4;
            }
            return friendlyAnswer;
        }

        public IEnrolledUser GetRemoteUser(string friendlyRemote, IRemote_Answer remote, IEnrolledUserList userList)
        {
            IEnrolledUser enrolledUser = userList.FirstOrDefault(p => p.Remote == friendlyRemote && p.Active);
            if (enrolledUser == null)
            {
                return null;
            }
            enrolledUser.RemoteBattery = remote.RemoteBattery;

            return enrolledUser;
        }
    }
}

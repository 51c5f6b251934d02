/*
 * Declares how a remote's answer is mapped to a friendly remote number, a friendly answer number
 * and an enrolled user.
 */
using Alchemy.SignalRAuthentication;

namespace BriraTix.Core.Interface
{
    public interface ICourseRemotes
    {
        /// <summary>
        /// Both friendly numbers come back through out parameters instead of a return value.
        /// </summary>
        void GetRemoteFriendlys(IRemotesModel remotesModel, IRemote_Answer remote, out int friendlyRemote, out int friendlyAnswer);
        int PossibleResetFriendlyAnswer(InteractionResponseType responseType, string clickerType, int friendlyAnswer);
        IEnrolledUser GetRemoteUser(string friendlyRemote, IRemote_Answer remote, IEnrolledUserList userList);
    }
}

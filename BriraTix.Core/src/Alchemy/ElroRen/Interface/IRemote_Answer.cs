/*
 * One received answer: answer, remote ID and battery, all strings.
 */
namespace BriraTix.Core.Interface
{
    public interface IRemote_Answer
    {
        string RemoteAnswer { get; set; }
        string RemoteID { get; set; }
        string RemoteBattery { get; set; }
    }
}

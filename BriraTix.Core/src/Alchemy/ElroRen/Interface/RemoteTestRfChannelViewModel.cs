/*
 * A test screen's two answered flags and the registration model it holds, which can start binding
 * and close.
 */
namespace BriraTix.Core.Interface
{
    public interface IRemoteTestRfChannelRegisterNewModel
    {
        void RegisterStartBinding();
        void RegisterClose_Click();
    }
    public interface IRemoteTestRfChannelViewModel
    {
        bool IsAnsweredEnabled { get; set; }
        bool IsAnswered { get; set; }
        IRemoteTestRfChannelRegisterNewModel RemoteRfchannel { get; set; }
    }
}

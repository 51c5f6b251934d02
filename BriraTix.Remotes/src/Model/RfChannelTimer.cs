/*
 * Wraps a System.Timers.Timer that calls the given delegate every timeOut milliseconds, repeating
 * by default, until DisposeTimer is called.
 */
namespace BriraTix.Remotes.Model
{
    public class RfChannelTimer
    {
        public System.Timers.Timer ATimer;

        public void SetTimer(RemoteRfChannelRegisterModel.BindingTimerDelegate afd, int timeOut)
        {
            ATimer = new System.Timers.Timer(timeOut);
            ATimer.Elapsed += afd.Invoke;
            ATimer.Interval = timeOut;
            ATimer.Enabled = true;
        }

        public void DisposeTimer()
        {
            ATimer?.Dispose();
        }
    }
}

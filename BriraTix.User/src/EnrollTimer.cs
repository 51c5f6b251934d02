/*
 * Wraps a System.Timers.Timer behind IEnrollTimer; setTimer must run first, because start, stop
 * and disposeTimer do nothing while aTimer is null.
 */
using System.Timers;
using BriraTix.Core.Interface;

namespace BriraTix.User
{
    public class EnrollTimer : IEnrollTimer
    {
        public System.Timers.Timer aTimer;
        public void setTimer(ElapsedEventHandler afd, int timeOUT) {
            aTimer = new System.Timers.Timer(timeOUT);
            aTimer.Elapsed += afd;
            aTimer.Interval = timeOUT;
            // Starts the timer at once, so no call to start is needed.
            aTimer.Enabled = true;
        }

        public void disposeTimer()
        {
            aTimer?.Dispose();
        }

        public void start() {
            aTimer?.Start();
        }

        public void stop() {
            aTimer?.Stop();
        }
    }
}

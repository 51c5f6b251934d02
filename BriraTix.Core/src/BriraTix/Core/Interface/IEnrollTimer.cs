/*
 * Wraps a System.Timers timer. setTimer takes an Elapsed handler and a timeout, and start, stop
 * and disposeTimer control the timer.
 */
using System.Timers;

namespace BriraTix.Core.Interface
{
    public interface IEnrollTimer
    {
        void disposeTimer();
        void setTimer(ElapsedEventHandler afd, int timeOUT);
        void stop();
        void start();
    }
}

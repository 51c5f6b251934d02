/*
 * Wraps a System.Timers timer: set handler and timeout, start, stop, dispose.
 */
using System.Timers;

namespace BriraTix.Core.Interface
{
    public interface IPlayerPopupTimer
    {
        void disposeTimer();
        void setTimer(ElapsedEventHandler afd, int timeOUT);
        void stop();
        void start();
    }
}

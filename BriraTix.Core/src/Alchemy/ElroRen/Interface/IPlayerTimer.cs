/*
 * Same shape as IPlayerPopupTimer: handler and timeout setter, start, stop, dispose.
 */
using System.Timers;

namespace BriraTix.Core.Interface
{
    public interface IPlayerTimer
    {
        void disposeTimer();
        void setTimer(ElapsedEventHandler afd, int timeOUT);
        void stop();
        void start();
    }
}

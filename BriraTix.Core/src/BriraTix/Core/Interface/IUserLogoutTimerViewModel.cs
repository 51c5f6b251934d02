using System;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The warning shown before the kiosk user is logged out.
    /// </summary>
    public interface IUserLogoutTimerViewModel
    {
        event EventHandler CloseWarningViewEvent;
        void StartWarningTimer();
        void StopWarningTimer();
    }
}

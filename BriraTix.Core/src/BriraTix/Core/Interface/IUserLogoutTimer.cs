namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Logs the kiosk user out after a time without input.
    /// </summary>
    public interface IUserLogoutTimer
    {
        void StartLogoutTimer();
        void StopLogoutTimer();
        void LastCourseTimer(int seconds);
    }
}

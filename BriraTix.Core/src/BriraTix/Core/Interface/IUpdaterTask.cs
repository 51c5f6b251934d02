namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The background task that checks for, downloads and stages updates.
    /// </summary>
    public interface IUpdaterTask
    {
        bool IsRunning { get; }
        void Start(bool restart);
        void Stop(int timeout);
    }
}

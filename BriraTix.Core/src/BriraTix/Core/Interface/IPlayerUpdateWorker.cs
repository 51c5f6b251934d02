namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The update worker for the player itself.
    /// </summary>
    public interface IPlayerUpdateWorker : IUpdateWorker
    {
    }
}

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The version service for the player itself.
    /// </summary>
    public interface IPlayerVersionService : IVersionService
    {
    }
}

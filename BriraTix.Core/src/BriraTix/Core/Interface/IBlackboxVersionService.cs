namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The version service for the Blackbox updater.
    /// </summary>
    public interface IBlackboxVersionService : IVersionService
    {
    }
}

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The footer view of the base station connection.
    /// </summary>
    public interface IConnectionStatusViewModel : IViewModel
    {
        object View { get; }
    }
}

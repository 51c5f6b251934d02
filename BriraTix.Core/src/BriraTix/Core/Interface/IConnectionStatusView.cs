namespace BriraTix.Core.Interface
{
    /// <summary>
    /// An empty interface, and unlike most here it does not derive from ICommand.
    /// </summary>
    public interface IConnectionStatusView
    {
    }
}

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Declares no members, so nothing can be called through this type.
    /// </summary>
    public interface IDisplayAdminUpdateViewModel
    {
    }
}

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Unpacks a playbook course.
    /// </summary>
    public interface IUncompressPlaybook
    {
    }
}

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// An empty interface. Only its type identifies the implementer, and it exposes no calls.
    /// </summary>
    public interface IAssessmentSelectorViewModel
    {
    }
}

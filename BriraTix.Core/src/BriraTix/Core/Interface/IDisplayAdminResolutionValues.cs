/*
 * Describes a display resolution option as a stored value and its shown text.
 */
namespace BriraTix.Core.Interface
{
    public interface IDisplayAdminResolutionValues
    {
        string displayResolutionValues { get; set; }
        string displayResolutionText { get; set; }
    }
}

/*
 * Exposes the LMS URL as one settable string for the admin view.
 */
namespace BriraTix.Core.Interface
{
    public interface ILmsAdminUpdateViewModel
    {
        string LMSURLValue { get; set; }
    }
}

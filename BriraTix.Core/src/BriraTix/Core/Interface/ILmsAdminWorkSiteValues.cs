/*
 * Describes an LMS worksite option as a value and its text.
 */
namespace BriraTix.Core.Interface
{
    public interface ILmsAdminWorkSiteValues
    {
        string lmsWorkSiteValue { get; set; }
        string lmsWorkSiteValueText { get; set; }
    }
}

/*
 * Exposes the facilitator-required options, a checked flag for the requirement and a message
 * string for the admin view.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    public interface IFacilitatorAdminUpdateViewModel
    {
        List<IFacilitatorRequiredValues> FacilitatorRequiredValues { get; }
        string Message { get; set; }
        bool IsFacilitatorRequiredChecked { get; set; }
    }
}

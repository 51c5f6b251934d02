/*
 * Describes a facilitator-required option as a value and text pair. BindFacilitatorRequiredValues
 * works on a supplied list of these pairs using the Prism container.
 */
using System.Collections.Generic;

using Prism.Ioc;

namespace BriraTix.Core.Interface
{
    public interface IFacilitatorRequiredValues
    {
        string FacilitatorRequiredValue { get; set; }
        string FacilitatorRequiredText { get; set; }
        void BindFacilitatorRequiredValues(IContainerProvider containerProvider, List<IFacilitatorRequiredValues> FacilitatorRequiredValues);
    }
}

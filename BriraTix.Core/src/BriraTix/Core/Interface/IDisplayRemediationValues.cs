/*
 * Describes a remediation option as a value and text pair. BindRemediationValues works on a
 * supplied list of these pairs using the Prism container.
 */
using System.Collections.Generic;

using Prism.Ioc;

namespace BriraTix.Core.Interface
{
    public interface IDisplayRemediationValues
    {
        string displayRemediationValue { get; set; }
        string displayRemediationText { get; set; }
        void BindRemediationValues(IContainerProvider containerProvider, List<IDisplayRemediationValues> displayRemediationValues);
    }
}

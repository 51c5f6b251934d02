/*
 * Describes an LMS URL protocol option as a value and text pair. BindLmsProtocolValues works on a
 * supplied list of these pairs using the Prism container.
 */
using System.Collections.Generic;

using Prism.Ioc;

namespace BriraTix.Core.Interface
{
    public interface ILmsAdminURLProtocolValues
    {
        string lmsURLProtocolValue { get; set; }
        string lmsURLProtocolText { get; set; }
        void BindLmsProtocolValues(IContainerProvider containerProvider, List<ILmsAdminURLProtocolValues> lmsProtocolValues);
    }
}

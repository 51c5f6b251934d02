/*
 * Describes a display language option as a value and text pair. BindDisplayLanguageValues works on
 * a supplied list of these pairs using the Prism container.
 */
using System.Collections.Generic;

using Prism.Ioc;

namespace BriraTix.Core.Interface
{
    public interface IDisplayAdminLanguageValues
    {
        string displayLanguageValues { get; set; }
        string displayLanguageText { get; set; }
        void BindDisplayLanguageValues(IContainerProvider containerProvider, List<IDisplayAdminLanguageValues> displayLanguageModeValues);
    }
}

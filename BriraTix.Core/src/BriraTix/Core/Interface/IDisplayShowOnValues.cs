/*
 * Describes a show-on option as a value and text pair. BindShowOnValues works on a supplied list
 * of these pairs using the Prism container.
 */
using System.Collections.Generic;

using Prism.Ioc;

namespace BriraTix.Core.Interface
{
    public interface IDisplayShowOnValues
    {
        string displayShowOnValue { get; set; }
        string displayShowOnText { get; set; }
        void BindShowOnValues(IContainerProvider containerProvider, List<IDisplayShowOnValues> displayGameTypeValues);
    }
}

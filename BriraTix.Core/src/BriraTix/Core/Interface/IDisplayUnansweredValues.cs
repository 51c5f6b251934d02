/*
 * Describes an unanswered-handling option as a value and text pair. Unlike its sibling option
 * types, its bind method takes IMessages instead of a container.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    public interface IDisplayUnansweredValues
    {
        string displayUnansweredValue { get; set; }
        string displayUnansweredText { get; set; }
        void BindUnansweredValues(IMessages messages, List<IDisplayUnansweredValues> displayUnansweredValues);
    }
}

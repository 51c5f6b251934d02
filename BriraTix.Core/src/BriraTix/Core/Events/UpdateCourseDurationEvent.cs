/*
 * Prism event whose payload is a string-to-string dictionary shared with subscribers.
 */
using System.Collections.Generic;
using Prism.Events;

namespace BriraTix.Core.Events;

public class UpdateCourseDurationEvent : PubSubEvent<IDictionary<string, string>>
{
}

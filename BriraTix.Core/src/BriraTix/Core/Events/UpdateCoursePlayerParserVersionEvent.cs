/*
 * Prism pub/sub event that carries a CoursePlayerParserVersions model to subscribers.
 */
using BriraTix.Core.Model;
using Prism.Events;

namespace BriraTix.Core.Events;

public class UpdateCoursePlayerParserVersionEvent : PubSubEvent<CoursePlayerParserVersions>
{
}

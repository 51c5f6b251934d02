using Prism.Events;

namespace BriraTix.Core.Events;

/// <summary>
/// An event published when the system want status information on the courses and needs the Mycourse view to udpate it self
/// </summary>
public class UpdateMyCoursesEvent : PubSubEvent<bool>
{
}

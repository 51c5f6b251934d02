/*
 * Prism pub-sub event whose published payload is one MyCourseItem.
 */
using BriraTix.Kiosk.Model;
using Prism.Events;

namespace BriraTix.Kiosk.CompositeEvents
{
    public class ChildAssignmentSelectedEvent : PubSubEvent<MyCourseItem>
    {
    }
}

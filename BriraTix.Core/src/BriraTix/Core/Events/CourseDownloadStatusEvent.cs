/*
 * Prism pub/sub event whose payload is a CourseDownloadStatus model value.
 */
using BriraTix.Core.Model;
using Prism.Events;

namespace BriraTix.Core.Events;

public class CourseDownloadStatusEvent : PubSubEvent<CourseDownloadStatus>
{
}

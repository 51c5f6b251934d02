/*
 * Prism event carrying an AutomaticDownloadProgressEventArgs of status text and percent.
 */
using Prism.Events;

namespace BriraTix.Core.Events;

public class AutomaticDownloadProgressEvent : PubSubEvent<AutomaticDownloadProgressEventArgs>
{
}

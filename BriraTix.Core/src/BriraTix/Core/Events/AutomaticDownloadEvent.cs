using Prism.Events;

namespace BriraTix.Core.Events;

///<summary>
///An event published when the ribbon should indicate that automatic course downloads are being
///performed when it wasn't aware of that.Will be true or false to indicate in or outside of automatic 
///course download window.  False mean there are no downloads being done at that moment and
///the ribbon should remove its progress indicator.
///</summary>
public class AutomaticDownloadEvent : PubSubEvent<bool>
{
}

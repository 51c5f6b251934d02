/*
 * Loads the three add-remote screen texts from the container's IMessages service once, at
 * construction, into public fields: the default prompt, the registered notice and the
 * already-in-use notice.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Remotes.Model
{
    public class RemoteAddMessages
    {
        public RemoteAddMessages(IContainerProvider containerProvider)
        {
            var msgs = containerProvider.Resolve<IMessages>();
            Default = msgs.getMessage("SetNumberAndRegisterRemote");
            RemoteAdded = msgs.getMessage("RemoteBeingRegistered");
            RemoteAlreadyExists = msgs.getMessage("RemoteAlreadyInUse");
        }

        public string Default;
        public string RemoteAdded;
        public string RemoteAlreadyExists;
    }
}

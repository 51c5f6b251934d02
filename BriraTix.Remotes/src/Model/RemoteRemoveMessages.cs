/*
 * Loads the remove-remote text from IMessages once, when the object is constructed.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Remotes.Model;

public class RemoteRemoveMessages
{
    public string RemoveRemote;


    public RemoteRemoveMessages(IContainerProvider containerProvider)
    {
        var messages = containerProvider.Resolve<IMessages>();
        RemoveRemote = messages.getMessage("DynamicRemoveRemote");
    }
}

/*
 * Loads the three texts for the identify-remote dialog from IMessages when the object is
 * constructed: the press-and-hold prompt, the assigned result and the not-assigned result.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Remotes.Model;

public class RemoteIdentifyMessages
{
    public string Default;
    public string RemoteIdentified;
    public string RemoteNotFound;


    public RemoteIdentifyMessages(IContainerProvider containerProvider)
    {
        var messages = containerProvider.Resolve<IMessages>();
        Default = messages.getMessage("PressAndHoldRegistrationButton");
        RemoteIdentified = messages.getMessage("RemoteAssigned");
        RemoteNotFound = messages.getMessage("RemoteNotAssigned");
    }
}

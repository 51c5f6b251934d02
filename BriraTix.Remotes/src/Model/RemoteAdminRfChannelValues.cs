/*
 * Holds one RF channel choice as a value paired with its display text.
 */
using Prism.Ioc;
using BriraTix.Core.Interface;

namespace BriraTix.Remotes.Model
{
    public class RemoteAdminRfChannelValues : IRemoteAdminRfChannelValues
    {
        public string remoteRfChannelValue { get; set; }
        public string remoteRfChannelText { get; set; }
    }
}

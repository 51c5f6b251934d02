/*
 * Value-and-text option pairs for input modes and RF channels, and a view model listing RF channel
 * options with a settable selection, a read-only input-mode value and a message.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    public interface IRemoteAdminInputModeValues
    {
        string remoteInputModeValue { get; set; }
        string remoteInputModeText { get; set; }
    }
    public interface IRemoteAdminRfChannelValues
    {
        string remoteRfChannelValue { get; set; }
        string remoteRfChannelText { get; set; }
    }
    public interface IRemoteAdminUpdateViewModel
    {
        List<IRemoteAdminRfChannelValues> RemoteRfChannels { get; }
        string RemoteRfChannelSelectedValue { get; set; }
        string RemoteInputModeSelectedValue { get; }
        string Message { get; set; }
    }
}

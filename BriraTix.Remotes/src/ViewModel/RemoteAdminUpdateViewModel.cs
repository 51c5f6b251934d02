/*
 * Fills both option lists once, in the constructor: the input modes come from
 * RemoteAdminInputModeValues and the RF channels are generated here. The two current selections
 * come straight from the config as text and are not checked against those lists. The setters raise
 * change notifications for the view. Nothing here writes the config back; the injected commands
 * are only exposed.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Remotes.Model;
using Prism.Ioc;

namespace BriraTix.Remotes.ViewModel
{
    /// <summary>
    /// Backs the input-devices screen: the play mode (remotes or mouse) and the base station's RF
    /// channel, both read from the config. The save commands take this object as their parameter.
    /// </summary>
    public class RemoteAdminUpdateViewModel : ObservableObject, IRemoteAdminUpdateViewModel
    {
        /// <summary>
        /// Message lookup used by every label property below, so each read of a label fetches its
        /// text again.
        /// </summary>
        private readonly IMessages _msgFile;
        private string _message = string.Empty;
        private string _remoteInputModeSelectedValue;
        private string _remoteRfChannelSelectedValue;

        public RemoteAdminUpdateViewModel(IContainerProvider containerProvider, IMessages messages, IQuatetroConfig quatetroConfig,
            IRemoteAdminUpdateCloseCommand remoteAdminUpdateCloseCommand, IRemoteAdminUpdateSaveCommand remoteAdminUpdateSaveCommand,
            IRemoteAdminUpdateViewControlPanelCommand remoteAdminUpdateViewControlPanelCommand,
            IRemoteManageViewCommand remoteManageViewCommand, IRemoteTestRfChannelViewCommand remoteTestRfChannelViewCommand)
        {
            _msgFile = messages;
            RemoteAdminUpdateCloseCommand = remoteAdminUpdateCloseCommand;
            RemoteAdminUpdateSaveCommand = remoteAdminUpdateSaveCommand;
            RemoteAdminUpdateViewControlPanelCommand = remoteAdminUpdateViewControlPanelCommand;
            RemoteManageViewCommand = remoteManageViewCommand;
            RemoteTestRfChannelViewCommand = remoteTestRfChannelViewCommand;

            // Fills the list passed in, in place. Auto-property initializers run before the
            // constructor body, so RemoteInputModes already exists here and is never null.
            new RemoteAdminInputModeValues().BindRemoteInputModeValues(containerProvider, RemoteInputModes);
            // Channels 1 to 82 are offered, shown and stored as decimal text.
            for (int channel = 1; channel <= 82; channel++)
            {
                // With the invariant culture, channel 7 always becomes "7" on every machine, and
                // the same text serves as both the stored value and the shown label.
                var text = channel.ToString(CultureInfo.InvariantCulture);
                RemoteRfChannels.Add(new RemoteAdminRfChannelValues { remoteRfChannelValue = text, remoteRfChannelText = text });
            }
            // These assign the fields, not the properties, so no change notification is raised.
            // None is needed, because nothing is bound yet during construction.
            _remoteInputModeSelectedValue = quatetroConfig.getConfigValue("//training_module//play_mode");
            _remoteRfChannelSelectedValue = quatetroConfig.getConfigValue("//training_module//clicker_rfchannel");
        }

        public ICommand RemoteAdminUpdateCloseCommand { get; }
        public ICommand RemoteAdminUpdateSaveCommand { get; }
        public ICommand RemoteAdminUpdateViewControlPanelCommand { get; }
        public ICommand RemoteManageViewCommand { get; }
        public ICommand RemoteTestRfChannelViewCommand { get; }

        public List<IRemoteAdminInputModeValues> RemoteInputModes { get; } = new List<IRemoteAdminInputModeValues>();
        public List<IRemoteAdminRfChannelValues> RemoteRfChannels { get; } = new List<IRemoteAdminRfChannelValues>();

        /// <summary>
        /// Each set raises a notification, even when the value is unchanged. The config is not
        /// updated here.
        /// </summary>
        public string RemoteInputModeSelectedValue
        {
            get { return _remoteInputModeSelectedValue; }
            set { _remoteInputModeSelectedValue = value; RaisePropertyChanged(nameof(RemoteInputModeSelectedValue)); }
        }

        public string RemoteRfChannelSelectedValue
        {
            get { return _remoteRfChannelSelectedValue; }
            set { _remoteRfChannelSelectedValue = value; RaisePropertyChanged(nameof(RemoteRfChannelSelectedValue)); }
        }

        /// <summary>
        /// Starts as an empty string, never null, so a view bound to it shows nothing until it is
        /// set.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set { _message = value; RaisePropertyChanged(nameof(Message)); }
        }

        /// <summary>
        /// Each title is looked up by its key in the message file every time it is read; the result
        /// is not stored.
        /// </summary>
        public string InputDevicesTitle => _msgFile.getMessage("HardwareDevices");
        public string InputDevicesSubTitle => _msgFile.getMessage("InputDevicesSubTitle");
        public string InputModeText => _msgFile.getMessage("InputMode");
        public string RemotesTitle => _msgFile.getMessage("Remotes");
        public string ManageRemotesText => _msgFile.getMessage("ManageRemotes");
        public string TestRfChannelText => _msgFile.getMessage("TestRFChannel");
        public string RfChannelText => _msgFile.getMessage("RFChannel");
        public string ShowAllText => _msgFile.getMessage("ShowAll");
        public string SaveText => _msgFile.getMessage("Save");
        public string CancelText => _msgFile.getMessage("Cancel");
    }
}

/*
 * Supplies the two input-mode choices, each pairing a stored value with display text from the
 * messages service.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Remotes.Model
{
    using System.Collections.Generic;
    
    using Prism.Ioc;

    class RemoteAdminInputModeValues : IRemoteAdminInputModeValues
    {
        public string remoteInputModeValue { get; set; }
        public string remoteInputModeText { get; set; }

        /// <summary>
        /// Appends rather than replaces: the list gains "clicker" and then "mouse", each as a new
        /// object, while this instance's own properties are left unchanged. Calling it twice on the
        /// same list yields four entries.
        /// </summary>
        public void BindRemoteInputModeValues(IContainerProvider containerProvider, List<IRemoteAdminInputModeValues> remoteInputModeValues)
        {
            var textResources = containerProvider.Resolve<IMessages>();
            var _remoteInputModeValues = new RemoteAdminInputModeValues();
            _remoteInputModeValues.remoteInputModeValue = "clicker";
            _remoteInputModeValues.remoteInputModeText = textResources.getMessage("Remotes");
            remoteInputModeValues.Add(_remoteInputModeValues);

            _remoteInputModeValues = new RemoteAdminInputModeValues();
            _remoteInputModeValues.remoteInputModeValue = "mouse";
            _remoteInputModeValues.remoteInputModeText = textResources.getMessage("Mouse");
            remoteInputModeValues.Add(_remoteInputModeValues);
        }
    }
}

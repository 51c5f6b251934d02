/*
 * A view model that exposes the control panel's commands, localized section headings, layout
 * heights and icon buttons, all taken from the container. Each command is resolved the first time
 * its property is read, stored in a backing field and returned from that field afterwards. Heading
 * text, button lists and single buttons are looked up again on every property read, with buttons
 * fetched by named registration. The constructor only stores the container and resolves the
 * message source that supplies the headings.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BriraTix.ControlPanel.ViewModel
{
    public class ControlPanelViewModel : BriraTix.Core.Infrastructure.ObservableObject, IControlPanelViewModel
	{
		/// <summary>
		/// Message source for the heading properties, resolved once in the constructor.
		/// </summary>
		private readonly IMessages _sisMsg;

		/// <summary>
		/// Used by every property below that resolves a command, a button or a button list.
		/// </summary>
		private readonly IContainerProvider _containerProvider;

		/// <summary>
		/// The command fields start null and are filled by the matching property on its first read.
		/// </summary>
		private ICloseControlPanelCommand _closeControlPanelCommand;

		/// <summary>
		/// Typed as the concrete class because the module registers StartAuthenticationCommand as
		/// itself rather than under an interface.
		/// </summary>
		private Commands.StartAuthenticationCommand _startAuthenticationCommand;

		private IViewControlPanelCommand _viewControlPanelCommand;

		private IWebserviceDownloadViewCommand _webserviceDownloadViewCommand;

		private IPutTrainingRecordsCommand _putTrainingRecordsCommand;

		private IViewHelpCommand _viewHelpCommand;

		private IFacilitatorLoginSignOutConfirmCommand _signoutConfirmCommand;

		private IClientMediaViewCommand _clientMediaViewCommand;

		private ILMSProxyUpdateViewCommand _lmsProxyUpdateViewCommand;

		private IReportsGetDateRangeViewCommand _reportsGetDateRangeViewCommand;

		private IDisplayPresentationOptionsAdminViewCommand _displayPresentationOptionsBmAdminViewCommand;

		private IFeedbackAdminUpdateViewCommand _feedbackAdminUpdateViewCommand;

		private IDisplayAdminUpdateViewCommand _displayAdminUpdateViewCommand;

		private IFacilitatorAdminViewCommand _facilitatorAdminViewCommand;

		private ISelfServiceSettingsViewCommand _selfServiceSettingsViewCommand;

		private IRemoteAdminUpdateViewCommand _remoteAdminUpdateViewCommand;

		private IAdminUpdateBarcodeCommand _adminUpdateBarcodeCommand;

		private IEvviVanUpdateViewCommand _evviVanUpdateViewCommand;

		private INewUserViewCommand _newUserViewCommand;

		private IManageGroupCommand _manageGroupCommand;

		private IAuthenticationChangePasswordCommand _authenticationChangePasswordCommand;

		private IAlchemyManagerSettingsViewCommand _alchemyManagerSettingsViewCommand;


		/// <summary>
		/// If the field is null, the right side resolves the command, assigns it to the field and
		/// returns the assigned value. Later reads return the cached field.
		/// </summary>
		public ICommand ViewHelpCommand => _viewHelpCommand ?? (_viewHelpCommand = _containerProvider.Resolve<IViewHelpCommand>());

		/// <summary>
		/// Bindings use the name SignOutCommand, but the object behind it is the sign-out confirm
		/// command.
		/// </summary>
		public ICommand SignOutCommand => _signoutConfirmCommand ?? (_signoutConfirmCommand = _containerProvider.Resolve<IFacilitatorLoginSignOutConfirmCommand>());

		/// <summary>
		/// The module registers this command as a singleton, so every view model instance caches
		/// the same object.
		/// </summary>
		public ICommand ViewControlPanelCommand => _viewControlPanelCommand ?? (_viewControlPanelCommand = _containerProvider.Resolve<IViewControlPanelCommand>());

		/// <summary>
		/// The module registers the close command per resolve, so each view model caches its own
		/// instance.
		/// </summary>
		public ICommand CloseControlPanelCommand => _closeControlPanelCommand ?? (_closeControlPanelCommand = _containerProvider.Resolve<ICloseControlPanelCommand>());

		/// <summary>
		/// Resolved by concrete type to match the module's registration. Executing it resolves
		/// IAuthenticate and calls authenticate(false).
		/// </summary>
		public ICommand StartAuthenticationCommand => _startAuthenticationCommand ?? (_startAuthenticationCommand = _containerProvider.Resolve<Commands.StartAuthenticationCommand>());

		public ICommand AlchemyManagerSettingsViewCommand => _alchemyManagerSettingsViewCommand ?? (_alchemyManagerSettingsViewCommand = _containerProvider.Resolve<IAlchemyManagerSettingsViewCommand>());

		/// <summary>
		/// Headings are not cached, so getMessage runs on every read. The lookup key can differ
		/// from the property name; for example, GeneralControlsText reads the key GeneralSettings.
		/// </summary>
		public string ShowAll => _sisMsg.getMessage("ShowAll");

		public string RecordManagementText => _sisMsg.getMessage("RecordsAndMediaManagement");

		public string PresentationSettingsText => _sisMsg.getMessage("PresentationSettings");

		public string HardwareDevicesText => _sisMsg.getMessage("HardwareDevices");

		public string GeneralControlsText => _sisMsg.getMessage("GeneralSettings");

		/// <summary>
		/// Only IMessages is resolved eagerly. Commands and buttons wait until a binding reads
		/// their property.
		/// </summary>
		public ControlPanelViewModel(IContainerProvider containerProvider)
		{
			_containerProvider = containerProvider;
			_sisMsg = _containerProvider.Resolve<IMessages>();
		}

		/// <summary>
		/// Two thirds of the primary screen height, recomputed on every read and rounded by
		/// Convert.ToInt32 to the nearest integer, with ties going to the even number. For example,
		/// 1000 - 333.33 = 666.67, which becomes 667.
		/// </summary>
		public int Height => Convert.ToInt32(SystemParameters.PrimaryScreenHeight - SystemParameters.PrimaryScreenHeight / 3.0);

		/// <summary>
		/// Forty units less than Height; with a Height of 667 this is 627.
		/// </summary>
		public int IconsHeight => Height - 40;

		/// <summary>
		/// The command properties from here on use the same lazy caching as those above.
		/// </summary>
		public ICommand WebserviceDownloadViewCommand => _webserviceDownloadViewCommand ?? (_webserviceDownloadViewCommand = _containerProvider.Resolve<IWebserviceDownloadViewCommand>());

		public ICommand PutTrainingRecordsCommand => _putTrainingRecordsCommand ?? (_putTrainingRecordsCommand = _containerProvider.Resolve<IPutTrainingRecordsCommand>());

		public ICommand ClientMediaViewCommand => _clientMediaViewCommand ?? (_clientMediaViewCommand = _containerProvider.Resolve<IClientMediaViewCommand>());

		public ICommand LMSProxyUpdateViewCommand => _lmsProxyUpdateViewCommand ?? (_lmsProxyUpdateViewCommand = _containerProvider.Resolve<ILMSProxyUpdateViewCommand>());

		public ICommand ReportsGetDateRangeViewCommand => _reportsGetDateRangeViewCommand ?? (_reportsGetDateRangeViewCommand = _containerProvider.Resolve<IReportsGetDateRangeViewCommand>());

		/// <summary>
		/// The property name contains BM while the interface name does not, so XAML bindings must
		/// use this exact property name.
		/// </summary>
		public ICommand DisplayPresentationOptionsBMAdminViewCommand => _displayPresentationOptionsBmAdminViewCommand ?? (_displayPresentationOptionsBmAdminViewCommand = _containerProvider.Resolve<IDisplayPresentationOptionsAdminViewCommand>());

		public ICommand FeedbackAdminUpdateViewCommand => _feedbackAdminUpdateViewCommand ?? (_feedbackAdminUpdateViewCommand = _containerProvider.Resolve<IFeedbackAdminUpdateViewCommand>());

		public ICommand DisplayAdminUpdateViewCommand => _displayAdminUpdateViewCommand ?? (_displayAdminUpdateViewCommand = _containerProvider.Resolve<IDisplayAdminUpdateViewCommand>());

		public ICommand FacilitatorAdminViewCommand => _facilitatorAdminViewCommand ?? (_facilitatorAdminViewCommand = _containerProvider.Resolve<IFacilitatorAdminViewCommand>());

		public ICommand SelfServiceSettingsViewCommand => _selfServiceSettingsViewCommand ?? (_selfServiceSettingsViewCommand = _containerProvider.Resolve<ISelfServiceSettingsViewCommand>());

		public ICommand RemoteAdminUpdateViewCommand => _remoteAdminUpdateViewCommand ?? (_remoteAdminUpdateViewCommand = _containerProvider.Resolve<IRemoteAdminUpdateViewCommand>());

		public ICommand AdminUpdateBarcodeCommand => _adminUpdateBarcodeCommand ?? (_adminUpdateBarcodeCommand = _containerProvider.Resolve<IAdminUpdateBarcodeCommand>());

		public ICommand EvviVanUpdateViewCommand => _evviVanUpdateViewCommand ?? (_evviVanUpdateViewCommand = _containerProvider.Resolve<IEvviVanUpdateViewCommand>());

		public ICommand NewUserViewCommand => _newUserViewCommand ?? (_newUserViewCommand = _containerProvider.Resolve<INewUserViewCommand>());

		public ICommand ManageGroupCommand => _manageGroupCommand ?? (_manageGroupCommand = _containerProvider.Resolve<IManageGroupCommand>());

		public ICommand AuthenticationChangePasswordCommand => _authenticationChangePasswordCommand ?? (_authenticationChangePasswordCommand = _containerProvider.Resolve<IAuthenticationChangePasswordCommand>());

		/// <summary>
		/// Each section list is resolved by name on every read. Whether the same list or a new one
		/// comes back depends on how that name was registered.
		/// </summary>
		public List<Button> RecordManagementIcons => _containerProvider.Resolve<List<Button>>("RecordManagementIcons");

		public List<Button> PresentationIcons => _containerProvider.Resolve<List<Button>>("PresentationIcons");

		public List<Button> HardwareDevicesIcons => _containerProvider.Resolve<List<Button>>("HardwareDevicesIcons");

		public List<Button> GeneralControlsIcons => _containerProvider.Resolve<List<Button>>("GeneralControlsIcons");
		
		/// <summary>
		/// Single buttons are resolved by named registration on every read. The key string, here
		/// RecordManagementDownlaodIcon, must match the registered name exactly.
		/// </summary>
		public Button RecordManagementDownlaodIcon => _containerProvider.Resolve<Button>("RecordManagementDownlaodIcon");

		public Button RecordManagementUploadIcon => _containerProvider.Resolve<Button>("RecordManagementUploadIcon");

		public Button RecordManagementClientMediaIcon => _containerProvider.Resolve<Button>("RecordManagementClientMediaIcon");

		public Button PresentationSettingsPresentationOptionsIcon => _containerProvider.Resolve<Button>("PresentationSettingsPresentationOptionsIcon");

		public Button PresentationSettingsFeedbackSettingsIcon => _containerProvider.Resolve<Button>("PresentationSettingsFeedbackSettingsIcon");

		public Button PresentationSettingsDisplaySettingsIcon => _containerProvider.Resolve<Button>("PresentationSettingsDisplaySettingsIcon");

		public Button PresentationSettingsFacilitatorSettingsIcon => _containerProvider.Resolve<Button>("PresentationSettingsFacilitatorSettingsIcon");

		public Button PresentationSettingsSelfServiceSettingsIcon => _containerProvider.Resolve<Button>("PresentationSettingsSelfServiceSettingsIcon");

		public Button HardwareDevicesHardwareIcon => _containerProvider.Resolve<Button>("HardwareDevicesHardwareIcon");

		public Button HardwareDevicesBadgeRegistrationIcon => _containerProvider.Resolve<Button>("HardwareDevicesBadgeRegistrationIcon");

		public Button GeneralControlsAddNewUserIcon => _containerProvider.Resolve<Button>("GeneralControlsAddNewUserIcon");

		public Button GeneralControlsManageGroupsIcon => _containerProvider.Resolve<Button>("GeneralControlsManageGroupsIcon");

		public Button GeneralControlsPasswordAndSecurityIcon => _containerProvider.Resolve<Button>("GeneralControlsPasswordAndSecurityIcon");

		/// <summary>
		/// Although it belongs to record management by name, this button is declared after the
		/// general-controls buttons. Declaration order has no effect on bindings.
		/// </summary>
		public Button RecordManagementLMSIcon => _containerProvider.Resolve<Button>("RecordManagementLMSIcon");

		public Button HardwareDevicesDiagnosticsIcon => _containerProvider.Resolve<Button>("HardwareDevicesDiagnosticsIcon");

		public Button EvviVanIcon => _containerProvider.Resolve<Button>("EvviVanIcon");

		public Button ReportsIcon => _containerProvider.Resolve<Button>("ReportsIcon");

		/// <summary>
		/// The combined icon list, resolved under the name Icons. It is separate from the four
		/// section lists above.
		/// </summary>
		public List<Button> Icons => _containerProvider.Resolve<List<Button>>("Icons");
    }
}

/*
 * Holds the badge-registration flag for its screen behind two property names that share one cached
 * field. The save, close and control-panel commands are resolved from the container on each
 * access.
 */
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Barcode.ViewModel
{
    /// <summary>
    /// Backs the badge-registration screen. The setting is read from the config on first access and
    /// kept until saved.
    /// </summary>
    public class AdminUpdateBarcodeViewModel : ObservableObject, IAdminUpdateBarcodeViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IQuatetroConfig _sisConfig;
        private string _message = string.Empty;
        private bool? _isBadgeRegistrationChecked;

        public AdminUpdateBarcodeViewModel(IContainerProvider containerProvider, IQuatetroConfig sisConfig)
        {
            _containerProvider = containerProvider;
            _sisConfig = sisConfig;
        }

        public bool IsBadgeRegistrationChecked
        {
            // The config is read on first get only. An exact "yes" gives true, and anything else,
            // including a missing value, gives false.
            get => _isBadgeRegistrationChecked ??= _sisConfig.getConfigValue("//training_module//show_barcode") == "yes";
            set
            {
                _isBadgeRegistrationChecked = value;
                RaisePropertyChanged(nameof(IsBadgeRegistrationChecked));
                // BadgeReistrationIsChecked has no field of its own, so its change must be raised
                // here for bindings to it to refresh.
                RaisePropertyChanged(nameof(BadgeReistrationIsChecked));
            }
        }

        public bool BadgeReistrationIsChecked
        {
            get => IsBadgeRegistrationChecked;
            // Setting through this alias runs the setter above, which raises both notifications.
            set => IsBadgeRegistrationChecked = value;
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public ICommand AdminSaveUpdateBarcodeCommand => _containerProvider.Resolve<IAdminSaveUpdateBarcodeCommand>();
        public ICommand AdminCloseUpdateBarcodeCommand => _containerProvider.Resolve<IAdminCloseUpdateBarcodeCommand>();
        public ICommand AdminBarcodeControlPanelViewCommand => _containerProvider.Resolve<IAdminBarcodeControlPanelViewCommand>();
    }
}

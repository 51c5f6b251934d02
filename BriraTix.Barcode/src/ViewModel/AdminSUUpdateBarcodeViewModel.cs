/*
 * Holds the self-service barcode settings behind properties that each read their config key once
 * into a nullable field, and keeps later edits only in memory. AdminBarcodeSUUpdateSaveData reads
 * these same properties to write the config. The constructor fills the two slot lists once, and
 * the three commands come from the container.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BriraTix.Barcode.Model;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Barcode.ViewModel
{
    /// <summary>
    /// Backs the self-service barcode screen. Each setting is read from the config on first access
    /// and kept until saved.
    /// </summary>
    public class AdminSUUpdateBarcodeViewModel : ObservableObject, IAdminSUUpdateBarcodeViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IQuatetroConfig _sisConfig;
        private string _message = string.Empty;
        private bool? _isBadgeRegistrationChecked;
        private bool? _isBarcodeHashValueChecked;
        private string _barcodeFieldsValue;
        private string _barcodesaltValue;
        private string _barcodeIDValue;
        private string _barcodeHashFieldValue;

        public AdminSUUpdateBarcodeViewModel(IContainerProvider containerProvider, IQuatetroConfig sisConfig)
        {
            _containerProvider = containerProvider;
            _sisConfig = sisConfig;
            // Both lists start empty and neither bind method clears, so each ends with exactly ten
            // entries, BarcodeID1 to BarcodeID10. Binding again would append duplicates.
            var slots = new AdminBarcodeIDValues();
            slots.BindBarcodeIDValues(containerProvider, BarcodeIDs);
            slots.BindSUBarcodeHashFieldValues(containerProvider, BarcodeHashFields);
        }

        /// <summary>
        /// How many of the ten barcode slots a learner's badges may fill.
        /// </summary>
        public List<string> Barcodefields { get; } = Enumerable.Range(1, 10).Select(n => n.ToString()).ToList();
        public List<IAdminBarcodeIDValues> BarcodeIDs { get; } = new List<IAdminBarcodeIDValues>();
        public List<IAdminSUBarcodeHashFieldValues> BarcodeHashFields { get; } = new List<IAdminSUBarcodeHashFieldValues>();

        public bool IsBadgeRegistrationChecked
        {
            // The comparison is exact and case-sensitive, so "Yes", "no" or a missing value all
            // give false. Once cached, later changes to the config are not seen.
            get => _isBadgeRegistrationChecked ??= _sisConfig.getConfigValue("//training_module//show_barcode") == "yes";
            set
            {
                // Only the field changes. The config is written when the view model is saved, not
                // here.
                _isBadgeRegistrationChecked = value;
                RaisePropertyChanged(nameof(IsBadgeRegistrationChecked));
            }
        }

        public string BarcodeFieldsValue
        {
            // If the config returns null, the field stays null and the next read asks the config
            // again. An empty string is cached.
            get => _barcodeFieldsValue ??= _sisConfig.getConfigValue("//training_module//barcode_fields");
            set
            {
                _barcodeFieldsValue = value;
                RaisePropertyChanged(nameof(BarcodeFieldsValue));
            }
        }

        public string BarcodeIDValue
        {
            get => _barcodeIDValue ??= _sisConfig.getConfigValue("//training_module//barcode_id");
            // Assigning null clears the cache, so the next get reads the config value again and
            // replaces the edit.
            set
            {
                _barcodeIDValue = value;
                RaisePropertyChanged(nameof(BarcodeIDValue));
            }
        }

        public bool IsBarcodeHashValueChecked
        {
            // Like badge registration, only an exact "yes" ticks the hash option.
            get => _isBarcodeHashValueChecked ??= _sisConfig.getConfigValue("//training_module//barcode_hash") == "yes";
            set
            {
                _isBarcodeHashValueChecked = value;
                RaisePropertyChanged(nameof(IsBarcodeHashValueChecked));
            }
        }

        public string BarcodeHashFieldValue
        {
            get => _barcodeHashFieldValue ??= _sisConfig.getConfigValue("//training_module//barcode_hash_field");
            set
            {
                _barcodeHashFieldValue = value;
                RaisePropertyChanged(nameof(BarcodeHashFieldValue));
            }
        }

        public string BarcodesaltValue
        {
            // The salt is kept as read, with no trimming or checks, and is saved back unchanged.
            get => _barcodesaltValue ??= _sisConfig.getConfigValue("//training_module//barcode_salt");
            set
            {
                _barcodesaltValue = value;
                RaisePropertyChanged(nameof(BarcodesaltValue));
            }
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

        /// <summary>
        /// Each get resolves again, so whether the same command instance comes back each time
        /// depends on how the container registered it.
        /// </summary>
        public ICommand AdminSUSaveUpdateBarcodeCommand => _containerProvider.Resolve<IAdminSUSaveUpdateBarcodeCommand>();
        public ICommand AdminSUCloseUpdateBarcodeCommand => _containerProvider.Resolve<IAdminSUCloseUpdateBarcodeCommand>();
        public ICommand AdminSUControlPanelViewCommand => _containerProvider.Resolve<IAdminSUControlPanelViewCommand>();
    }
}

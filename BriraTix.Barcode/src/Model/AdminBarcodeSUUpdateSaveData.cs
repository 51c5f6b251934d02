using BriraTix.Barcode.ViewModel;
using BriraTix.Core.Interface;

namespace BriraTix.Barcode.Model
{
    /// <summary>
    /// Writes the self-service barcode settings: badge registration, the barcode field, the ID slot
    /// a badge is stored in, and whether and with what salt the badge value is hashed.
    /// </summary>
    public class AdminBarcodeSUUpdateSaveData : IAdminBarcodeSUUpdateSaveData
    {
        public void SaveData(object vm, IQuatetroConfig sisConfig)
        {
            if (vm is not IAdminSUUpdateBarcodeViewModel viewModel) return;

            sisConfig.UpdateConfigValue("//training_module//show_barcode", viewModel.IsBadgeRegistrationChecked ? "yes" : "no");
            sisConfig.UpdateConfigValue("//training_module//barcode_fields", viewModel.BarcodeFieldsValue);
            sisConfig.UpdateConfigValue("//training_module//barcode_hash", viewModel.IsBarcodeHashValueChecked ? "yes" : "no");
            sisConfig.UpdateConfigValue("//training_module//barcode_salt", viewModel.BarcodesaltValue);
            if (vm is AdminSUUpdateBarcodeViewModel suViewModel)
            {
                sisConfig.UpdateConfigValue("//training_module//barcode_id", suViewModel.BarcodeIDValue);
                sisConfig.UpdateConfigValue("//training_module//barcode_hash_field", suViewModel.BarcodeHashFieldValue);
            }
        }
    }
}

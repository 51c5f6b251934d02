using BriraTix.Core.Interface;

namespace BriraTix.Barcode.Model
{
    /// <summary>
    /// Writes the badge-registration setting of the barcode admin screen.
    /// </summary>
    public class AdminBarcodeUpdateSaveData
    {
        /// <summary>
        /// vm must be the screen's IAdminUpdateBarcodeViewModel; the setting is stored as "yes" or
        /// "no". Any other vm leaves the config untouched.
        /// </summary>
        public void SaveData(object vm, IQuatetroConfig sisConfig)
        {
            if (vm is IAdminUpdateBarcodeViewModel viewModel)
            {
                sisConfig.UpdateConfigValue("//training_module//show_barcode", viewModel.IsBadgeRegistrationChecked ? "yes" : "no");
            }
        }
    }
}

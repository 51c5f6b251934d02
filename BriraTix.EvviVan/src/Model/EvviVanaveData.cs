/*
 * Validates the EvviVan settings held in EvviVanViewModel and writes them to the configuration. It
 * returns true when the caller may go on, and false after showing a warning box. Both password
 * pairs are compared first, so a mismatch returns before anything is written. The remaining keys
 * are written one at a time, and the download password check sits partway through. A failure there
 * leaves the bandwidth, server and user keys already updated. A vm that is not an EvviVanViewModel
 * writes nothing and returns true.
 */
using System.Windows;
using BriraTix.EvviVan.ViewModel;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.EvviVan.Model
{
    public class EvviVanaveData : IEvviVanaveData
    {
        public bool EvviVanaveDataValues(IQuatetroRegistry sisReg, object vm, IMessages msgFile, IQuatetroConfig sisConfig, IAuthenticate sisAuthentication)
        {
            var EvviVanViewModel = vm as EvviVanViewModel;
            // This is a plain string comparison, so null and empty count as different. A confirm
            // value of null against a password of "" fails the check.
            if (EvviVanViewModel != null && EvviVanViewModel.AlchmeySettingsDownloadPasswordValue != EvviVanViewModel.AlchmeySettingsConfirmDownloadPasswordValue)
            {
                WPFMessageBox.Show(msgFile.getMessage("EvviVanCmdDownloadConfirmPasswordWarnig"), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (EvviVanViewModel != null && EvviVanViewModel.EvviVanUploadCmdPasswordValue != EvviVanViewModel.EvviVanUploadCmdConfirmPasswordValue)
            {
                WPFMessageBox.Show(msgFile.getMessage("EvviVanCmdUploadConfirmPasswordWarnig"), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            string fSettings = sisReg.DataLocation + "\\logon\\";
            if (EvviVanViewModel != null)
            {
                sisConfig.UpdateConfigValue("//webservices//cmd_download_bandwidth", EvviVanViewModel.EvviVanDownloadBandwidth);
                sisConfig.UpdateConfigValue("//webservices//cmd_server", EvviVanViewModel.EvviVanServerValue);
                sisConfig.UpdateConfigValue("//webservices//cmd_user", EvviVanViewModel.EvviVanDownloadUserValue);
                // The condition reduces to: user empty, or password not empty. User "" writes the
                // hash of whatever password is given, even an empty one. User "bob" with password
                // "x" writes the hash. User "bob" with password "" shows
                // EvvivanPasswordWarningmessage and returns false.
                if (string.IsNullOrEmpty(EvviVanViewModel.EvviVanDownloadUserValue) || (!string.IsNullOrEmpty(EvviVanViewModel.EvviVanDownloadUserValue) && !string.IsNullOrEmpty(EvviVanViewModel.AlchmeySettingsDownloadPasswordValue)))
                {
                    sisConfig.UpdateConfigValue("//webservices//cmd_password", sisAuthentication.GetRC4Hash(EvviVanViewModel.AlchmeySettingsDownloadPasswordValue));
                }
                else
                {
                    WPFMessageBox.Show(msgFile.getMessage("EvvivanPasswordWarningmessage"), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                sisConfig.UpdateConfigValue("//webservices//cmd_protocol_download", EvviVanViewModel.EvviVanSelectedProtocolValue);
                // Flags are stored as the strings "yes" and "no".
                sisConfig.UpdateConfigValue("//webservices//bandwidth_enabled", EvviVanViewModel.IsBandWidthEnableChecked  ? "yes" : "no");
                sisConfig.UpdateConfigValue("//webservices//cmd_upload_server", EvviVanViewModel.EvviVanUploadCmdServerValue);
                sisConfig.UpdateConfigValue("//webservices//cmd_upload_userid", EvviVanViewModel.EvviVanUploadCmdUserIdValue);
                // This uses the same rule as the download password, but without an else branch. A
                // user id with an empty password skips writing
                // "//webservices//cmd_upload_password" and still reaches return true.
                if (string.IsNullOrEmpty(EvviVanViewModel.EvviVanUploadCmdUserIdValue) || (!string.IsNullOrEmpty(EvviVanViewModel.EvviVanUploadCmdUserIdValue) && !string.IsNullOrEmpty(EvviVanViewModel.EvviVanUploadCmdPasswordValue)))
                {
                    sisConfig.UpdateConfigValue("//webservices//cmd_upload_password", sisAuthentication.GetRC4Hash(EvviVanViewModel.EvviVanUploadCmdPasswordValue));
                }
                sisConfig.UpdateConfigValue("//webservices//cmd_upload_protocol", EvviVanViewModel.EvviVanSelectedUploadProtocolValue);
                sisConfig.UpdateConfigValue("//webservices//cmd_server_downloadport", EvviVanViewModel.EvviVanCmdDownloadServerPortValue);
                sisConfig.UpdateConfigValue("//webservices//cmd_upload_serverport", EvviVanViewModel.EvviVanUploadCmdServerPortValue);
                sisConfig.UpdateConfigValue("//startup//auto_sync_required", EvviVanViewModel.IsAutomaticDownloadedRequired ? "yes" : "no");
                sisConfig.UpdateConfigValue("//startup//debug", EvviVanViewModel.EnableDebugMode ? "yes" : "no");
                // Writes the same key that AlchemyManagerSettingDataSaveCommand updates, but here
                // the value is written even when it is empty.
                sisConfig.UpdateConfigValue("//webservices//location", EvviVanViewModel.LMSAdminWorkSite);


            }

            return true;
        }
    }
}

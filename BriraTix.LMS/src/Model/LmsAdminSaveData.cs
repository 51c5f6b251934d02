using System;
using System.Text.RegularExpressions;
using BriraTix.Core.Interface;
using BriraTix.LMS.ViewModel;

namespace BriraTix.LMS.Model
{
    /// <summary>
    /// Writes the LMS settings screen into the config. The manager address is stored as the
    /// worksite selection stores it: lms_url and rest_url hold the address without its scheme, url
    /// the web service page under it.
    /// </summary>
    public class LmsAdminSaveData : ILmsAdminSaveData
    {
        /// <summary>
        /// Returns false, with the reason on the view model, when vm is not the LMS screen's view
        /// model, when the two passwords differ, or when a write fails.
        /// </summary>
        public bool SaveData(object vm, IMessages msgFile, IQuatetroConfig sisConfig, IAuthenticate sisAuthentication, ICustomLogger customLogger)
        {
            if (vm is not LmsAdminUpdateViewModel viewModel) return false;
            try
            {
                if (!string.Equals(viewModel.LMSPasswordValue ?? "", viewModel.LMSConfirmPasswordValue ?? ""))
                {
                    viewModel.Message = msgFile.getMessage("PasswordsNotMatch");
                    return false;
                }

                string managerUrl = Regex.Replace((viewModel.LMSURLValue ?? "").Trim(), @"^https?://", "", RegexOptions.IgnoreCase);
                if (managerUrl.Length > 0 && !managerUrl.EndsWith("/"))
                {
                    managerUrl += "/";
                }

                sisConfig.UpdateConfigValue("//webservices//lms_url", managerUrl);
                sisConfig.UpdateConfigValue("//webservices//url", managerUrl + "plugins/quatetro/public/quatetro_webservices.php");
                sisConfig.UpdateConfigValue("//webservices//rest_url", managerUrl);
                sisConfig.UpdateConfigValue("//webservices//protocol", viewModel.LMSProtocolValue);
                sisConfig.UpdateConfigValue("//webservices//userid", viewModel.LMSUserIdValue);
                sisConfig.UpdateConfigValue("//webservices//password", sisAuthentication.GetRC4Hash(viewModel.LMSPasswordValue ?? ""));
                sisConfig.UpdateConfigValue("//webservices//location", viewModel.LMSWorkSiteValue);
                sisConfig.UpdateConfigValue("//webservices//database_sync_timeout", viewModel.LMSDownloadTimeOutValue);
                viewModel.Message = msgFile.getMessage("SavedSuccessfully");
                return true;
            }
            catch (Exception ex)
            {
                customLogger.LogException(ex);
                viewModel.Message = msgFile.getMessage("CouldNotSaveSuccessfully");
                return false;
            }
        }
    }
}

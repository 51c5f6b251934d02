/*
 * Validates and stores a new admin password from the change-password screen. SavePassword reads
 * both boxes from the converter's tuple and shows an error box when they differ. When they match
 * it asks for confirmation, and on Yes it hashes the password with QuatetroAuthenticate.GetRC4Hash
 * and writes it to the //admin_password config entry. The bool result tells the caller whether the
 * save counts as done.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BriraTix.Authentication.Model
{
    internal class AuthenticationSavePassword
    {
        private readonly ICustomLogger _customLogger;

        public AuthenticationSavePassword(ICustomLogger tempLogger)
        {
            _customLogger = tempLogger;
        }

        public bool SavePassword(object p, IMessages msgCofig, IQuatetroConfig sisConfig)
        {
            var parameters = (Tuple<PasswordBox, PasswordBox, IAuthenticationChangePasswordViewModel>)p;
            var pwd = parameters.Item1.Password;
            var cpwd = parameters.Item2.Password;
            bool passwordSave = false;
            try
            {
                // Both boxes empty counts as success, with nothing written, so the stored password
                // is unchanged.
                if (pwd == "" && cpwd == "")
                {
                    passwordSave = true;
                }
                else
                {
                    if (!pwd.Equals(cpwd))
                    {
                        parameters.Item3.AuthenticateInvalidPassword = msgCofig.getMessage("PasswordsNotMatch");
                        // SingleOrDefault yields null when no window is active and throws when
                        // more than one is. A throw lands in the catch, which returns false.
                        var activeWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
                        WPFMessageBox.Show(activeWindow, parameters.Item3.AuthenticateInvalidPassword, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        parameters.Item3.AuthenticateInvalidPassword = msgCofig.getMessage("AreYouSure");
                        var activeWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
                        var result = WPFMessageBox.Show(activeWindow, parameters.Item3.AuthenticateInvalidPassword, "Question", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        // Answering No leaves passwordSave false, the same result as a mismatch.
                        if (result == MessageBoxResult.Yes)
                        {
                            QuatetroAuthenticate temp = new QuatetroAuthenticate();
                            var strencoded = temp.GetRC4Hash(pwd);
                            // GetRC4Hash returns an empty string after a logged failure, and in
                            // that case nothing is written to config.
                            if (!String.IsNullOrEmpty(strencoded))
                            {
                                sisConfig.UpdateConfigValue("//admin_password", strencoded);
                            }
                            parameters.Item3.AuthenticateInvalidPassword = "";
                            passwordSave = true;
                        }
                    }
                }
                return passwordSave;
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                return passwordSave;
            }
        }
    }
}

/*
 * Saves a changed password, then either closes the dialog or clears the entered passwords. The
 * parameter must be a Tuple of the new and confirm PasswordBoxes plus the change-password view
 * model. It is cast here and also passed whole to AuthenticationSavePassword.SavePassword together
 * with the messages and config objects. On success the first view in "CPRegionName" is removed,
 * the child window is closed and the view model's clickCount goes up by one. On an exception the
 * error is logged, and a "CouldNotSaveSuccessfully" message is set on the view model and shown in
 * an error box.
 */
using Prism.Ioc;
using Prism.Regions;
using BriraTix.Core.Interface;
using BriraTix.Authentication.Model;
using System;
using System.Windows.Controls;
using System.Linq;
using BriraTix.Authentication.View;
using BriraTix.Core.Infrastructure;
using System.Windows;

namespace BriraTix.Authentication.Commands
{
    internal class AuthenticationChangePasswordSaveCommand : IAuthenticationChangePasswordSaveCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IRegionManager _regionManager;
        private readonly IQuatetroConfig _sisCofig;

        private readonly IContainerProvider _containerProvider;

        public AuthenticationChangePasswordSaveCommand(
             IContainerProvider containerProvider,
            IRegionManager rvr,
            ICustomLogger customLogger,
            IMessages messages,
            IQuatetroConfig sisConfig
            )
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _msgCofig = messages;
            _sisCofig = sisConfig;
            _customLogger = customLogger;
        }

        public bool CanExecute(object user)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object p)
        {
            try
            {
                AuthenticationSavePassword sp = new AuthenticationSavePassword(_customLogger);
                // A parameter of any other type throws InvalidCastException here, before
                // SavePassword runs.
                Tuple<PasswordBox, PasswordBox, IAuthenticationChangePasswordViewModel> fields =
                    (Tuple<PasswordBox, PasswordBox, IAuthenticationChangePasswordViewModel>)p;

                bool isPasswordSaved = sp.SavePassword(p, _msgCofig, _sisCofig);
                if (isPasswordSaved)
                {

                    // The name check means a missing region skips the view removal instead of
                    // throwing, so the child window still gets closed.
                    if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                    {
                        IRegion región = _regionManager.Regions["CPRegionName"];

                        AuthenticationChangePassword pwdPage = _containerProvider.Resolve<AuthenticationChangePassword>();
                        // To avoid duplicates we will remove existing content
                        if (región.Views.Count() > 0)
                        {
                            región.Remove(región.Views.First());
                        }
                    }
                    _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
                    // clickCount is incremented only after a successful save and close, never on a
                    // failed save.
                    fields.Item3.clickCount += 1;
                }
                else
                {
                    // flush password
                    fields.Item1.Password = "";
                    fields.Item2.Password = "";
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                // The cast is repeated because fields was declared inside the try block and is out
                // of scope here.
                Tuple<PasswordBox, PasswordBox, IAuthenticationChangePasswordViewModel> fields =
                    (Tuple<PasswordBox, PasswordBox, IAuthenticationChangePasswordViewModel>)p;

                fields.Item3.Message
                    = _msgCofig.getMessage("CouldNotSaveSuccessfully");
            // The owner is the application window that is currently active, or null when none is
            // active.
            WPFMessageBox.Show(Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive), fields.Item3.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

/*
 * Handles Cancel on the change-password screen in two stages. The parameter is the tuple built by
 * MultiPasswordConverter: both password boxes and the view model. When clickCount is 1, the press
 * only resets the error text, focus, font size and both boxes, and sets the count back to 0.
 * Otherwise the view is removed from CPRegionName and the child window is closed. A parameter of
 * another type fails the cast and is only logged.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Controls;

namespace BriraTix.Authentication.Commands
{
    internal class AuthenticationChangePasswordCloseCommand : IAuthenticationChangePasswordCloseCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages MsgFile;

        public AuthenticationChangePasswordCloseCommand(IContainerProvider containerProvider, IRegionManager rvr, IMessages messages, ICustomLogger customLogger)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            MsgFile = messages;
            _customLogger = customLogger;
        }

        public bool CanExecute(object user) => true;

        public event EventHandler CanExecuteChanged;

        public void Execute(object user)
        {
            try
            {
                var passwordParameters = (Tuple<PasswordBox, PasswordBox, IAuthenticationChangePasswordViewModel>)user;
                // Example: with clickCount 1 this branch resets the screen and returns with
                // clickCount 0, so the next press closes the screen. Any other count, such as 0 or
                // 2, closes the screen at once.
                if (passwordParameters.Item3.clickCount == 1)
                {
                    // Only Size is read from this Font, so FontText becomes 15.
                    Font F1 = new Font("Normal", 15);
                    passwordParameters.Item3.AuthenticateInvalidPassword = "";
                    passwordParameters.Item3.IsFocused = true;
                    passwordParameters.Item3.FontText = F1.Size;
                    passwordParameters.Item3.clickCount = 0;
                    passwordParameters.Item1.Password = "";
                    passwordParameters.Item2.Password = "";
                    return;
                }

                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    IRegion region = _regionManager.Regions["CPRegionName"];
                    if (region.Views.Any())
                    {
                        region.Remove(region.Views.First());
                    }
                }
                var showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
                showChildWindow.CloseChildWindow(_containerProvider);
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}

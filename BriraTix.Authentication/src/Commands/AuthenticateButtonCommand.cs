/*
 * Opens the sign-in view as a modal window. Execute wraps an AuthenticationView bound to the
 * injected view model in a new window of fixed starting size, and any error is only logged.
 */
using BriraTix.Authentication.View;
using BriraTix.Core.Interface;
using System;
using System.Windows;
using System.Windows.Input;

namespace BriraTix.Authentication.Commands
{
    internal class AuthenticateButtonCommand : ICommand
    {
        private readonly ICustomLogger _customLogger;

        private readonly IAuthenticationViewModel _viewModel;

        public AuthenticateButtonCommand(IAuthenticationViewModel vm, ICustomLogger customLogger)
        {
            _viewModel = vm;
            _customLogger = customLogger;
        }

        public bool CanExecute(object user) => true;
        public event EventHandler CanExecuteChanged;

        public void Execute(object user)
        {
            try
            {
                var window = new Window
                {
                    Content = new AuthenticationView(_viewModel),
                    Width = 300,
                    Height = 240,
                    ResizeMode = ResizeMode.CanResizeWithGrip,
                    WindowStyle = WindowStyle.SingleBorderWindow,
                    Name = "Authenticate",
                };

                // ShowDialog blocks until the window closes. The same view model instance is
                // passed on every call, so its state carries over from one opening to the next.
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}

/*
 * Shows AuthenticationView for the injected view model in a new modal 300x240 window that can be
 * resized with a grip. This does not use the region or the child window service.
 */
using BriraTix.Authentication.View;
using BriraTix.Core.Interface;
using System;
using System.Windows;

namespace BriraTix.Authentication.Commands
{
    internal class ViewAuthenticationCommand : IViewAuthenticationCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IAuthenticationViewModel _viewModel;
        public ViewAuthenticationCommand(IAuthenticationViewModel vm, ICustomLogger customLogger)
        {
            _viewModel = vm;
            _customLogger = customLogger;
        }

        public bool CanExecute(object user)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object user)
        {
            try
            {
                // Each Execute creates a new Window, but every window shares the same view model
                // instance.
                Window wnd = new Window();
                wnd.Content = new AuthenticationView(_viewModel);
                wnd.Width = 300;
                wnd.Height = 240;
                wnd.ResizeMode = ResizeMode.CanResizeWithGrip;
                wnd.WindowStyle = WindowStyle.SingleBorderWindow;
                wnd.Name = "Authentication";
                // ShowDialog blocks Execute until the window is closed.
                wnd.ShowDialog();
            }catch(Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}

/*
 * Binds to the supplied INewUserViewModel and calls
 * WindowHelper.LaunchVirtualKeyboardDetectPhysicalKeyboard when a field gains focus or is pressed
 * with the mouse.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BriraTix.User.View;
    public partial class NewUserView : UserControl
    {
        public NewUserView(INewUserViewModel viewModel) {
            InitializeComponent();
            DataContext = viewModel;
        }
        private void ShowVirtualKeyboard_GotFocus(object sender, RoutedEventArgs e)
        {
            WindowHelper.LaunchVirtualKeyboardDetectPhysicalKeyboard();
        }

        /// <summary>
        /// Mouse presses also launch it, since GotFocus does not fire again on an element that
        /// already has focus.
        /// </summary>
        private void ShowVirtualKeyboard_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowHelper.LaunchVirtualKeyboardDetectPhysicalKeyboard();
        }
    }

/*
 * Code-behind for the single-user facilitator sign-in view. It binds the injected facilitator view
 * model as data context without registering itself with it. Focus and mouse-down handlers launch
 * the virtual keyboard.
 */
using System.Windows.Controls;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using System.Windows;
using System.Windows.Input;

namespace BriraTix.Authentication.View
{
    /// <summary>
    /// Interaction logic for SingleUserFacilitatorSignIn.xaml
    /// </summary>
    public partial class SingleUserFacilitatorSignIn 
    {
        public SingleUserFacilitatorSignIn(IAuthenticationSingleUserFacilitatorViewModel viewmodel)
        {
            InitializeComponent();
            DataContext = viewmodel;
        }

        /// <summary>
        /// Gaining focus and being clicked both trigger the same keyboard launch, so either input
        /// path opens it.
        /// </summary>
        private void ShowVirtualKeyboard_GotFocus(object sender, RoutedEventArgs e)
        {
            WindowHelper.LaunchVirtualKeyboardDetectPhysicalKeyboard();
        }

        private void ShowVirtualKeyboard_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowHelper.LaunchVirtualKeyboardDetectPhysicalKeyboard();
        }
    }
}

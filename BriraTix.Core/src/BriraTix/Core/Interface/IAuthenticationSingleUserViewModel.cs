/*
 * Sign-in view-model contract: closability, badge-registration visibility, authenticate with a
 * parameter, and closing-event hookup.
 */
using System.Windows;

namespace BriraTix.Core.Interface;

public interface IAuthenticationSingleUserViewModel
{
    bool AllowClose { get; set; }

    Visibility BadgeRegistrationEnabled { get; set; } 

    void Authenticate(object parameter);
    void AddWindowClosingEvent();
}

/*
 * Change-password view-model contract holding invalid-password and message text, a click counter,
 * a focus flag, a float FontText value and a foreground brush.
 */
using System.Windows.Media;

namespace BriraTix.Core.Interface;

public interface IAuthenticationChangePasswordViewModel
{
    string AuthenticateInvalidPassword { get; set; }
    string Message { get; set; }
    int clickCount { get; set; }
    bool IsFocused { get; set; }
    float FontText { get; set; }
    Brush ForegroundColor { get; set; }

}

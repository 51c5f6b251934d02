/*
 * View-model contract given its UserControl view, adding and removing window-closing handlers.
 */
using System.Windows.Controls;

namespace BriraTix.Core.Interface;

public interface IAuthenticationViewModel
{
    void MakeAwareOfView(UserControl view);
    void AddWindowClosingEvent();
    void RemoveWindowClosingEvent();
}

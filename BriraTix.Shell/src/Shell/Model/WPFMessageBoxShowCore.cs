/*
 * Shows a message box via WPFMessageBoxWindow.Show, passing the arguments through along with a
 * callback that sets the box's Owner.
 */
using System.Linq;
using System.Windows;

using BriraTix.Core.Interface;
using BriraTix.Shell.Views;

using Prism.Ioc;

namespace BriraTix.Shell.Model
{
    public class WPFMessageBoxShowCore : IWPFMessageBoxShowCore
    {
        public MessageBoxResult ShowCore(IContainerProvider containerProvider, Window? owner, string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None, MessageBoxOptions options = MessageBoxOptions.None)
            => WPFMessageBoxWindow.Show(messageBoxWindow =>
            {
                // With no owner and a loaded main window, the last loaded window whose type is
                // named ChildWindow is preferred, else the main window.
                if (owner == null && Application.Current.MainWindow?.IsLoaded == true)
                {
                    var lastChildWindow = Application.Current.Windows.OfType<Window>().LastOrDefault(x => x.GetType().Name.Equals("ChildWindow") && x.IsLoaded);
                    messageBoxWindow.Owner = lastChildWindow ?? Application.Current.MainWindow;
                    return;
                }

                // A supplied owner is used only while loaded; otherwise the box gets no owner.
                if (owner != null && owner.IsLoaded)
                {
                    messageBoxWindow.Owner = owner;
                    return;
                }

                // Also reached with no owner when the main window is missing or unloaded.
                messageBoxWindow.Owner = null;
            }, messageBoxText, caption, button, icon, defaultResult, options, containerProvider);
    }
}

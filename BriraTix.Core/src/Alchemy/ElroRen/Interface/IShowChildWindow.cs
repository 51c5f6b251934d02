/*
 * Hosts a view in a secondary window: InitializeChildWindow takes the size plus optional shell,
 * style, title and icon; the view, owner, topmost flag, title and icon can also be set on their
 * own. PopupChildWindow shows the window, with showDialog defaulting to false, and
 * CloseChildWindow closes it.
 */
using System.Windows;
using Prism.Ioc;


namespace BriraTix.Core.Interface
{
    public interface IShowChildWindow
    {
        void InitializeChildWindow(IContainerProvider containerProvider, int height, int width,
                                   bool enableShell = true, WindowStyle windowStyle = WindowStyle.SingleBorderWindow, string title = null, string iconPath = null);

        void PopupChildWindow( bool showDialog = false);
        void SetOwner(object window);

        void SetTopmost(bool onTop);

        void CloseChildWindow(IContainerProvider containerProvider);
        void SetView(object view);

        void SetIcon(IContainerProvider containerProvider, string iconPath);

        void SetTitle(IContainerProvider containerProvider, string titleName);
    }
}

/*
 * Follows the WPF MessageBox.Show parameter order with a container provider added in front. Only
 * the owner and text are required; the other parameters default to an empty caption, OK, no icon,
 * no default result and no options.
 */
using System.Windows;
using Prism.Ioc;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Shows the player's own message box.
    /// </summary>
    public interface IWPFMessageBoxShowCore
    {
        MessageBoxResult ShowCore(IContainerProvider containerProvider, Window owner, string messageBoxText, string caption = "",
            MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxResult defaultResult = MessageBoxResult.None, MessageBoxOptions options = MessageBoxOptions.None);
    }
}

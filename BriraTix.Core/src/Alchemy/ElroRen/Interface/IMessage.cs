/*
 * Message text with the MessageBox buttons and icon to show it with.
 */
using System.Windows;

namespace BriraTix.Core.Interface {
    public interface IMessage : IModelBase {
        string InformationalMessage { get; set; }
        MessageBoxButton MessageBoxButton { get; set; }
        MessageBoxImage MessageBoxImage { get; set; }
    }
}

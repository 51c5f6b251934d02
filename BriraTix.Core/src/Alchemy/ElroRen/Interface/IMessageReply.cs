/*
 * Carries the MessageBoxResult chosen, as a change-tracked model.
 */
using System.Windows;

namespace BriraTix.Core.Interface {
    public interface IMessageReply : IModelBase {
        MessageBoxResult MessageBoxResult { get; set; }
    }
}

// Stands in for the Prism library (not served here): the Prism.Services.Dialogs names that the
// interaction dialog action takes; nothing in the player registers a dialog service.
using System;

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public interface IDialogParameters
    {
    }

    public class DialogParameters : IDialogParameters
    {
    }

    public interface IDialogResult
    {
    }
}

/*
 * Save-group view-model contract: a close command, a focus flag and message text.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface;

public interface IBaseSaveGroupViewModel
{
    ICommand CloseViewCommand { get; }
    bool IsFocused { get; set; }
    string Msgs { get; set; }
}

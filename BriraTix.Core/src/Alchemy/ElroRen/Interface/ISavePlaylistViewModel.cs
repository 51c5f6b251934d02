/*
 * Save-playlist popup surface: a name, a message, a focus flag, and save and close commands.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface ISavePlaylistViewModel
    {
        ICommand CloseViewCommand { get; }
        bool IsFocused { get; set; }
        string Msgs { get; set; }
        ICommand SavePlaylistCommand { get; }
        string SavePlaylistName { get; set; }
    }
}

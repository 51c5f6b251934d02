/*
 * View model contract for copying or renaming a playlist. It holds the selected and new names,
 * titles for both actions and a close command, but unlike the group editor it declares no copy or
 * rename command.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface IEditPlaylistViewModel
    {
        public ICommand CloseViewCommand { get; }
        bool IsFocused { get; set; }
        string Msgs { get; set; }
        string NewPlaylistName { get; set; }
        string SelectedPlaylistName { get; set; }
        ITreeItem SelectedPlaylistTree { get; set; }
        public string CopyPlaylistTitle { get; }
        public string RenamePlaylistTitle { get; }
    }
}

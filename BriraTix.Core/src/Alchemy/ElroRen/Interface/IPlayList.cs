/*
 * Manages named playlists of course strings: add, rename, remove, update, check by name, load and
 * clear.
 */
using System.Collections.Generic;


namespace BriraTix.Core.Interface
{
    public interface IPlayList
    {
        void AddPlaylist(string name, IEnumerable<string> courses);
        void ClearPlaylists();
        void LoadPlaylists();
        bool PlaylistExist(string name);
        void RemovePlaylist(string name);
        void RenamePlaylist(string oldname, string newname);
        void UpdatePlaylist(string playlistname, IEnumerable<string> newcourses);
        /// <summary>
        /// This overload takes a name-to-flag map and a container provider instead of a name and
        /// course list.
        /// </summary>
        void UpdatePlaylist(IDictionary<string, bool> playList, global::Prism.Ioc.IContainerProvider containerProvider);
    }
}

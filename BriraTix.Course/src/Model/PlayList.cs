/*
 * Keeps an in-memory, observable copy of the saved playlists, one row per course entry, and writes
 * each add, remove, rename, course-list change or self-service change to the repository as well as
 * to these rows. LoadPlaylists fills the rows from the repository, sorted by name and then by
 * ordering. The changing methods find a playlist's id through GetId, which takes it from a loaded
 * row and asks the repository by name only when no row matches. Every name match goes through
 * SameName, so "Safety" and "SAFETY" count as one playlist. Rows bound to a view update in place
 * because the class is the collection itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Course.Model
{
    /// <summary>
    /// The saved playlists, one row per course in each playlist, kept in step with the database.
    /// Names are matched without regard to case, as the playlist commands compare them.
    /// </summary>
    public class PlayList : ObservableCollection<IDbPlaylist>, IPlayList
    {
        private readonly IPlayListRepository _playListRepository;

        public PlayList(IPlayListRepository playListRepository)
        {
            _playListRepository = playListRepository;
        }

        public void LoadPlaylists()
        {
            // Rows are appended without clearing, so a reload needs ClearPlaylists first or every
            // row appears twice.
            foreach (var row in _playListRepository.GetAllPlayListsWithIsInDetails().OrderBy(p => p.Name).ThenBy(p => p.Ordering))
            {
                Add(new DbPlaylist(row.PlaylistId, row.Name, row.CourseCode, row.Ordering, row.IsInSelfService));
            }
        }

        public void ClearPlaylists()
        {
            Clear();
        }

        public bool PlaylistExist(string name)
        {
            // Matches without regard to case: PlaylistExist("safety") is true when a row is named
            // "Safety".
            return this.Any(p => SameName(p.Name, name));
        }

        public void AddPlaylist(string name, IEnumerable<string> courses)
        {
            // A new playlist starts with self-service off, both in the database (the false
            // argument) and in the rows AddCourses adds.
            var id = _playListRepository.AddPlayListNameAndGetId(name, false);
            AddCourses(id, name, courses, false);
        }

        public void RemovePlaylist(string name)
        {
            var id = GetId(name);
            // The playlist's course entries are deleted before the playlist itself; the in-memory
            // rows go last.
            _playListRepository.DeleteCoursesFromPlayList(id);
            _playListRepository.DeletePlayList(id);
            RemoveRows(name);
        }

        public void RenamePlaylist(string oldname, string newname)
        {
            _playListRepository.UpdatePlayListName(GetId(oldname), newname);
            // A playlist has one row per course, so every matching row takes the new name.
            foreach (var row in this.Where(p => SameName(p.Name, oldname)))
            {
                row.Name = newname;
            }
        }

        public void UpdatePlaylist(string playlistname, IEnumerable<string> newcourses)
        {
            var id = GetId(playlistname);
            // The self-service flag is read from a loaded row before RemoveRows drops them, so the
            // rewrite keeps it; with no loaded row it becomes false.
            var isInSelfService = this.FirstOrDefault(p => SameName(p.Name, playlistname))?.IsInSelfService ?? false;
            // The name is written as given, so an overwrite in another casing takes the new spelling.
            _playListRepository.UpdatePlayListName(id, playlistname);
            // The course list is replaced whole: all entries are deleted, then the new ones are
            // added in the order given.
            _playListRepository.DeleteCoursesFromPlayList(id);
            RemoveRows(playlistname);
            AddCourses(id, playlistname, newcourses, isInSelfService);
        }

        /// <summary>
        /// Sets the self-service flag of each named playlist, in the database, in these rows and on
        /// the playlist tree nodes.
        /// </summary>
        public void UpdatePlaylist(IDictionary<string, bool> playList, IContainerProvider containerProvider)
        {
            // Only ITreeItem entries in the named tree collection whose ItemName matches are
            // changed; other items are skipped.
            var playlistTree = containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree");
            foreach (var option in playList)
            {
                _playListRepository.UpdatePlayListSelfServiceStatus(GetId(option.Key), option.Value);
                foreach (var row in this.Where(p => SameName(p.Name, option.Key)))
                {
                    row.IsInSelfService = option.Value;
                }
                foreach (var tree in playlistTree.OfType<ITreeItem>().Where(t => SameName(t.ItemName, option.Key)))
                {
                    tree.IsInSelfService = option.Value;
                }
            }
        }

        private void AddCourses(long id, string name, IEnumerable<string> courses, bool isInSelfService)
        {
            // Orderings restart at 0 and follow the given order: courses A, B, C get orderings 0,
            // 1 and 2 in the database and in the rows.
            var order = 0;
            foreach (var courseCode in courses.ToList())
            {
                _playListRepository.AddCourseToPlayList(id, courseCode, order);
                Add(new DbPlaylist(id, name, courseCode, order, isInSelfService));
                order++;
            }
        }

        private long GetId(string name)
        {
            var row = this.FirstOrDefault(p => SameName(p.Name, name));
            // A name with no loaded row falls back to the repository's lookup by name.
            return row?.Id ?? _playListRepository.GetPlayListIdByName(name);
        }

        private void RemoveRows(string name)
        {
            // ToList takes the matches first; removing items from the collection while still
            // enumerating it would throw InvalidOperationException.
            foreach (var row in this.Where(p => SameName(p.Name, name)).ToList())
            {
                Remove(row);
            }
        }

        private static bool SameName(string a, string b)
        {
            // Ordinal comparison ignores case without depending on the current culture.
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}

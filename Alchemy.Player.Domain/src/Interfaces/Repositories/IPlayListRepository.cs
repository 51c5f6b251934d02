/*
 * Manages playlists by numeric id: create one from a name and get its id back, add course codes in
 * order, rename, set self-service, clear courses or delete. Listing returns flattened
 * CoursePLaylistDetails rows.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain.Interfaces.Repositories
{
    public interface IPlayListRepository
    {
        IEnumerable<CoursePLaylistDetails> GetAllPlayListsWithIsInDetails();

        long AddPlayListNameAndGetId(string name, bool isInSelfServicet);

        /// <summary>
        /// order is an int here, while the stored Ordering values are long.
        /// </summary>
        void AddCourseToPlayList(long playListId, string courseCode, int order);

        void DeletePlayList(long playListId);

        void UpdatePlayListName(long playListId, string newName);

        void UpdatePlayListSelfServiceStatus(long playListId, bool isInSelfService);

        void DeleteCoursesFromPlayList(long playListId);

        long GetPlayListIdByName(string playListName);
    }
}

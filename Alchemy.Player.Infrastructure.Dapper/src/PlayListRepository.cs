/*
 * Manages course playlists in SQLite. Course_Playlist holds each playlist's name and self-service
 * flag, and Is_In_Playlist links it to course codes with an ordering. Creating a playlist returns
 * its new row ID, which callers pass to the other methods to add courses, rename, toggle
 * self-service or delete. Each method opens and disposes its own connection, so consecutive calls
 * share no transaction.
 */
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Dapper;

namespace Alchemy.Player.Infrastructure.Dapper;

public class PlayListRepository : IPlayListRepository
{
    private readonly IDatabaseConnectionProvider _databaseConnectionProvider;

    public PlayListRepository(IDatabaseConnectionProvider databaseConnectionProvider)
    {
        _databaseConnectionProvider = databaseConnectionProvider;
    }

    public void AddCourseToPlayList(long playListId, string courseCode, int order)
    {
        using var connection = _databaseConnectionProvider.GetDbConnection();
        // The order value is stored as given, with no check for duplicates or gaps in Ordering.
        connection.Execute("insert into Is_In_Playlist (Course_PlaylistID, CourseCode, Ordering) values (@CoursePlaylistID, @CourseCode, @Ordering);",
            new { CoursePlaylistID = playListId, CourseCode = courseCode, Ordering = order });
    }

    public long AddPlayListNameAndGetId(string name, bool isInSelfService)
    {
        using var connection = _databaseConnectionProvider.GetDbConnection();

        // The insert and last_insert_rowid() run as one batch on the same connection, which is
        // what ties the returned ID to this insert.
        return connection.ExecuteScalar<long>(
            "insert into Course_Playlist (Name, Display_In_SelfService) values (@Name, @DisplayInSelfService); select last_insert_rowid();",
            new { Name = name, DisplayInSelfService = isInSelfService });
    }

    /// <summary>
    /// Removes only the playlist's course entries and leaves the Course_Playlist row in place.
    /// </summary>
    public void DeleteCoursesFromPlayList(long playListId)
    {
        using var connection = _databaseConnectionProvider.GetDbConnection();
        connection.Execute("delete from Is_In_Playlist where Course_PlaylistID = @playListId", new { playListId });
    }

    public void DeletePlayList(long playListId)
    {
        using var connection = _databaseConnectionProvider.GetDbConnection();
        // The statement names only Course_Playlist, so entries in Is_In_Playlist are removed
        // through DeleteCoursesFromPlayList.
        connection.Execute("delete from Course_Playlist where Course_PlaylistID = @playListId", new { playListId });
    }

    public IEnumerable<CoursePLaylistDetails> GetAllPlayListsWithIsInDetails()
    {
        using var connection = _databaseConnectionProvider.GetDbConnection();
        // Yields one row per course in each playlist, sorted by playlist name, and the inner join
        // omits playlists that have no courses.
        var query = 
            @"select p.Course_PlaylistID as PlaylistId, p.Name, iip.CourseCode, iip.Ordering, p.Display_In_SelfService as IsInSelfService from Course_Playlist as p join Is_In_Playlist as iip on p.Course_PlaylistID = iip.Course_PlaylistID Order by p.Name;";
        // buffered: true loads every row before the using block disposes the connection.
        return connection.Query<CoursePLaylistDetails>(query, buffered: true);
    }

    public long GetPlayListIdByName(string playListName)
    {
        using var connection = _databaseConnectionProvider.GetDbConnection();
        // When no playlist has that name, the scalar is null and ExecuteScalar<long> returns 0.
        return connection.ExecuteScalar<long>("select Course_PlaylistID from Course_Playlist where Name = @playListName limit 1", new { playListName });
    }

    public void UpdatePlayListName(long playListId, string newName)
    {
        using var connection = _databaseConnectionProvider.GetDbConnection();
        connection.Execute("update Course_Playlist set Name = @newName where Course_PlaylistID = @playListId;",
            new { playListId, newName });
    }

    public void UpdatePlayListSelfServiceStatus(long playListId, bool isInSelfService)
    {
        using var connection = _databaseConnectionProvider.GetDbConnection();
        connection.Execute("update Course_Playlist set Display_In_SelfService = @IsInSelfService where Course_PlaylistID = @playListId;",
            new { playListId, IsInSelfService = isInSelfService ? 1 : 0 });
    }
}

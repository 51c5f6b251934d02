/*
 * Contract for turning enrolled menu courses into a playback list and walking it. It builds the
 * list from enrolled items, a course repository, a connection string, the biList and crList config
 * collections and a logger. It creates single or linked playback entries, answers index-based
 * questions about linked entries and skip counts, and tracks which enrolled courses have been
 * taken.
 */
using Alchemy.Player.Domain.Interfaces.Repositories;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BriraTix.Core.Interface;

public interface ICoursePlayback
{
    IList<IPlylist> BuildCoursePlaylist(ObservableCollection<IMenuCourseItem> enrolledList, ICourseRepository courseDatabaseService, string connectionString, ObservableCollection<Icourse_config> biList, ObservableCollection<Icourse_config> crList, ICustomLogger customLogger);
    /// <summary>
    /// Every parameter after course defaults to an empty string, so callers pass only the fields
    /// they have.
    /// </summary>
    IPlylist CreatePlaybackCourse(IMenuCourseItem course, string courseDefaultLocale = "", string creatorFileName = "", string launchFile = "", string courseName = "", string courseType = "", string creatorSubtitleFileName = "");
    IList<IPlylist> CreatePlaybackLinkedCourseList(IMenuCourseItem course, string parentDefaultLocale);
    bool CourseTypeIsLinked(IList<IPlylist> courseplaybacklist, int index);
    /// <summary>
    /// The EndOfCourseStatus aliases share values, so either spelling gives the same count.
    /// </summary>
    int GetSkipAheadCount(IList<IPlylist> courseplaybacklist, int currentindex, EndOfCourseStatus status);
    int GetLinkCourseCount(IList<IPlylist> courseplaybacklist, int currentindex);
    int GetNumberOfEnrolledCoursesTaken(ObservableCollection<IMenuCourseItem> enrolledcourses);
    IMenuCourseItem GetCurrentEnrolledCourse(ObservableCollection<IMenuCourseItem> enrolledcourses, string coursecode);
    IMenuCourseItem FindNextNotTakenEnrolledCourse(ObservableCollection<IMenuCourseItem> enrolledcourses);
    void UpdateCompletedAndNextCourseTaken(ObservableCollection<IMenuCourseItem> enrolledcourses, string coursecode);
    /// <summary>
    /// Maps a course type string to CourseTypes; the upper-case members of that enum equal the
    /// others.
    /// </summary>
    CourseTypes ConvertEnrolledCourseTypeToEnum(string coursetype);
}

/*
 * Turns the enrolled menu courses into an ordered playback list and tracks the learner's progress
 * through it. BuildCoursePlaylist uses each course's type to pick the course file and locales from
 * the course repository and the config lists. It passes them to CreatePlaybackCourse, then appends
 * test and evaluation entries from CreatePlaybackLinkedCourseList. During playback,
 * GetSkipAheadCount and GetLinkCourseCount read those entry types to count the linked entries that
 * follow a course. UpdateCompletedAndNextCourseTaken flags the finished and next items, changing
 * the enrolled collection in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Ioc;
using BriraTix.Core.Interface;
using BriraTix.Player.Model;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;

namespace BriraTix.Player.Services
{
    public class CoursePlayback : ICoursePlayback
    {
        /// <summary>
        /// Build Course Playback List from enrolleduser selected courses.
        /// Companycourse Have One Playback 
        /// Creator Course Have One Playback 
        /// Scb Course Can have 2 playback [Video and Subtitle]
        /// Auddio Course Can have 2 playback [Audio and Subtitle]
        /// </summary>
        /// <param name="enrolledList"></param>
        /// <param name="courseRepository"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public IList<IPlylist> BuildCoursePlaylist(ObservableCollection<IMenuCourseItem> enrolledList,
            ICourseRepository courseRepository, string connectionString,
            ObservableCollection<Icourse_config> biList, ObservableCollection<Icourse_config> crList, ICustomLogger customLogger)
        {
            // Entries are appended in enrolled order, and each course is followed directly by its
            // linked test and evaluation entries. GetLinkCourseCount relies on this layout.
            var courseplaybacklist = new List<IPlylist>();
            foreach (IMenuCourseItem course in enrolledList)
            {
                try
                {
                    // Starts as an empty Plylist, so a course type that matches none of the
                    // branches below is added with only these defaults.
                    IPlylist playbackcourse = new Plylist();
                    string subtitleLaunchfile = "";
                    // These default names stay when no course file record is found for the course
                    // or the locale.
                    string coursefile = "ATTENDANCECOURSE";
                    string subtitlecoursefile = "ATTENDANCECOURSE";
                    // Upper-cased once so the Contains checks below ignore case; the Equals checks
                    // use their own ignore-case comparison.
                    string coursetype = course.CourseType.ToUpper();
                    // Looked up by the bare course id. COMPANY and CREATOR use this result, while
                    // the SCB branch replaces it with lookups for each locale.
                    CourseFile cfil = courseRepository.GetCourseFile(course.CourseId);
                    CourseFile subcfil = courseRepository.GetCourseFile(course.CourseId);
                    // Courses already taken add nothing, so the list covers only the courses still
                    // to play.
                    if (!course.CourseTaken)
                    {
                        // Contains matches any type holding these words, such as LINKED-TEST or
                        // STANDALONE-EVAL. Such entries carry no file name and keep the course's
                        // own locale and type.
                        if (coursetype.Contains("LINKED") || coursetype.Contains("STANDALONE")) //LINK and STANDALONE COURSES FOR LINKED CODES ONLY
                        {
                            playbackcourse = CreatePlaybackCourse(course);
                        }
                        else if (coursetype.Equals("COMPANY", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (cfil != null)
                            {
                                // A url record supplies its Url as the file and any other type
                                // supplies its Name. The launch file comes from the same record in
                                // both cases.
                                if (cfil.Type.Equals("url", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    coursefile = cfil.Url;
                                    subtitleLaunchfile = cfil.LaunchFile;
                                }
                                else
                                {
                                    coursefile = cfil.Name;
                                    subtitleLaunchfile = cfil.LaunchFile;
                                }
                            }
                            playbackcourse = CreatePlaybackCourse(course, "", coursefile, subtitleLaunchfile);
                        }
                        else if (coursetype.Equals("SCB", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // SelectedLocale is checked for null but SelectedSubtitleLocale is
                            // not. A null subtitle locale throws here, and the catch then
                            // skips this course.
                            if (course.SelectedLocale != null && !course.SelectedSubtitleLocale.Equals("none", StringComparison.OrdinalIgnoreCase))
                            {
                                // Files for each locale are stored under the id, a colon and the
                                // locale with underscores for hyphens, so course C1 with en-US is
                                // looked up as C1:en_US.
                                cfil = courseRepository.GetCourseFile(course.CourseId + ":" + course.SelectedLocale.Replace('-', '_'));
                                subcfil = courseRepository.GetCourseFile(course.CourseId + ":" + course.SelectedSubtitleLocale.Replace('-', '_'));

                                if (cfil != null)
                                {
                                    if (cfil.Type.Equals("url", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        coursefile = cfil.Url;
                                        // Without a subtitle file for the locale, the subtitle
                                        // file name keeps its default.
                                        subtitlecoursefile = subcfil != null ? subcfil.Url : subtitlecoursefile;
                                        subtitleLaunchfile = cfil.LaunchFile;
                                    }
                                    else
                                    {
                                        coursefile = cfil.Name;
                                        subtitlecoursefile = subcfil != null ? subcfil.Name : subtitlecoursefile;
                                        subtitleLaunchfile = cfil.LaunchFile;
                                    }
                                }
                                // The subtitle file goes into the last parameter, which becomes
                                // SubtitleCompanyFile on the entry.
                                playbackcourse = CreatePlaybackCourse(course, "", coursefile, subtitleLaunchfile, "", "", subtitlecoursefile);
                            }
                            else
                            {
                                // Reached when SelectedLocale is null or no subtitle is chosen.
                                // With a null SelectedLocale, the file of the course's default
                                // locale is used, as the player then plays that locale.
                                cfil = courseRepository.GetCourseFile(course.CourseId + ":" + (course.SelectedLocale ?? course.CourseDefaultLocale).Replace('-', '_'));
                                if (cfil != null)
                                {
                                    if (cfil.Type.Equals("url", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        coursefile = cfil.Url;
                                        subtitleLaunchfile = cfil.LaunchFile;
                                    }
                                    else
                                    {
                                        coursefile = cfil.Name;
                                        subtitleLaunchfile = cfil.LaunchFile;
                                    }
                                }
                                playbackcourse = CreatePlaybackCourse(course, "", coursefile, subtitleLaunchfile);
                            }
                        }
                        else if (coursetype.Equals("BUILTIN", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The default locale comes from the first built-in config whose Code
                            // matches the course id, ignoring case. BUILTIN entries get no file
                            // name.
                            string builtincourselocale = biList.Where(p => string.Equals(p.Code, course.CourseId, StringComparison.CurrentCultureIgnoreCase))
                                                        .Select(p => p.DefaultLocale).FirstOrDefault();

                            playbackcourse = CreatePlaybackCourse(course, builtincourselocale);
                        }
                        else if (coursetype.Equals("CREATOR", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A CREATOR course needs a file stored under its bare id. Otherwise
                            // cfil is null here and the exception skips this course.
                            string creatorcourseName = cfil.Name;
                            subtitleLaunchfile = cfil.LaunchFile;
                            // A missing config yields an empty string, which CreatePlaybackCourse
                            // replaces with the course's own default locale.
                            string creatorcourselocale = crList.Where(p => string.Equals(p.Code, course.CourseId, StringComparison.CurrentCultureIgnoreCase))
                                                        .Select(p => p.DefaultLocale).FirstOrDefault() ?? "";
                            // Writes the locale back onto the caller's enrolled item. The entry's
                            // CourseLocale is read from SelectedLocale, so it matches the default
                            // locale.
                            course.SelectedLocale = creatorcourselocale;

                            playbackcourse = CreatePlaybackCourse(course, creatorcourselocale, creatorcourseName, subtitleLaunchfile);
                        }
                        courseplaybacklist.Add(playbackcourse); //Add Playback For Normal course 

                        // Standalone courses get no linked test or evaluation entries.
                        if (!coursetype.Contains("STANDALONE"))
                        {
                            // This is the resolved locale of the entry just built; for BUILTIN and
                            // CREATOR it is the one taken from the config list.
                            string parentDefaultLocale = playbackcourse.CourseDefaultLocale; //playback default locale must be the same as parent
                            IList<IPlylist> playbacklinkedCourseList = CreatePlaybackLinkedCourseList(course, parentDefaultLocale);

                            courseplaybacklist.AddRange(playbacklinkedCourseList); //Add Playback for the Linked Course
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged and that course is skipped; the remaining courses
                    // are still built.
                    customLogger.LogExceptionMessage(ex);
                }
            }
            return courseplaybacklist;
        }

        /// <summary>
        /// Builds the test entry before the evaluation entry. Each is added only when the course
        /// names a non-empty test or evaluation, so the result can be empty. Both entries carry no
        /// file, use the parent title with a suffix, and have a LINKED type that CourseTypeIsLinked
        /// recognises.
        /// </summary>
        public IList<IPlylist> CreatePlaybackLinkedCourseList(IMenuCourseItem course, string parentDefaultLocale)
        {
            IPlylist playbackcourse;
            IList<IPlylist> playbackLinkedCourseList = new List<IPlylist>();
            if (!string.IsNullOrEmpty(course.CourseTest)) //Add Test Course For This enrolled Course
            {
                playbackcourse = CreatePlaybackCourse(course, parentDefaultLocale, "", "", course.CourseName + " Test", "LINKED-TEST");
                playbackLinkedCourseList.Add(playbackcourse);
            }
            if (!string.IsNullOrEmpty(course.CourseEval)) //Add Eval Course For This enrolled Course
            {
                playbackcourse = CreatePlaybackCourse(course, parentDefaultLocale, "", "", course.CourseName + " Evaluation", "LINKED-EVAL");
                playbackLinkedCourseList.Add(playbackcourse);
            }

            return playbackLinkedCourseList;
        }

        /// <summary>
        /// An optional argument left as an empty string falls back to the enrolled item's own
        /// default locale, title or type, while the file names and launch file simply stay empty.
        /// The selected locale, subtitle locale and other selections are copied from the item in
        /// every case.
        /// </summary>
        public IPlylist CreatePlaybackCourse(IMenuCourseItem course, string courseDefaultLocale = "", string creatorFileName = "",
            string launchFile = "", string courseName = "", string courseType = "", string creatorSubtitleFileName = "")
        {
            return new Plylist()
            {
                CourseCode = course.CourseId,
                CourseDefaultLocale = courseDefaultLocale == "" ? course.CourseDefaultLocale : courseDefaultLocale,
                CourseLocale = course.SelectedLocale,
                CourseTitle = courseName == "" ? course.CourseName : courseName,
                CourseType = courseType == "" ? course.CourseType : courseType,
                CourseSubtitleLocale = course.SelectedSubtitleLocale,
                CourseFBNum = Convert.ToInt16(course.SelectedFbNum),
                CourseResponse = course.SelectedResponse,
                IsGameShowSelected = course.IsGameShowSelected,
                CompanyFile = creatorFileName,
                SubtitleCompanyFile = creatorSubtitleFileName,
                LaunchFile = launchFile
            };
        }

        /// <summary>
        /// Upper-casing makes the match ignore case. Standalone test and evaluation entries do not
        /// count as linked, and the index must lie within the list.
        /// </summary>
        public bool CourseTypeIsLinked(IList<IPlylist> courseplaybacklist, int index)
        {
            string coursetype = courseplaybacklist[index].CourseType.ToUpper();
            return (coursetype == "LINKED-TEST" || coursetype == "LINKED-EVAL");
        }

        /// <summary>
        /// This method will return the number of linked courses to skip when transitioning to the next course,
        /// and zero otherwise
        /// </summary>
        /// <param name="courseplaybacklist"></param>
        /// <param name="currentindex"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public int GetSkipAheadCount(IList<IPlylist> courseplaybacklist, int currentindex, EndOfCourseStatus status)
        {
            // Any status other than TransitionToNext skips nothing.
            int skipcount = 0;
            if (status == EndOfCourseStatus.TransitionToNext) {
                skipcount = GetLinkCourseCount(courseplaybacklist, currentindex);
            }
            return skipcount;
        }

        /// <summary>
        /// Counts the run of consecutive linked test and evaluation entries after currentindex,
        /// stopping at the first other one. For example, [Course, LINKED-TEST, LINKED-EVAL,
        /// Course] from index 0 gives 2.
        /// </summary>
        public int GetLinkCourseCount(IList<IPlylist> courseplaybacklist, int currentindex)
        {
            int skipcount = 0;
            // Counting starts after currentindex, so the last entry, or an index past the end,
            // gives zero.
            for (int i = currentindex + 1; i <= courseplaybacklist.Count - 1; i++)
            {
                if (i < courseplaybacklist.Count)
                {
                    if (!CourseTypeIsLinked(courseplaybacklist, i))
                    {
                        break;
                    }
                    skipcount = skipcount + 1;
                }
            }
            return skipcount;
        }

        public int GetNumberOfEnrolledCoursesTaken(ObservableCollection<IMenuCourseItem> enrolledcourses)
        {
            // Counts the items flagged as taken, wherever they sit in the collection.
            return enrolledcourses.Count(course => course.CourseTaken);
        }

        public IMenuCourseItem GetCurrentEnrolledCourse(ObservableCollection<IMenuCourseItem> enrolledcourses, string coursecode)
        {
            // Matches the course id exactly and with case. Returns null when no item has that id,
            // and the first item when several share it.
            return enrolledcourses.FirstOrDefault(p => p.CourseId == coursecode);
        }

        public IMenuCourseItem FindNextNotTakenEnrolledCourse(ObservableCollection<IMenuCourseItem> enrolledcourses)
        {
            // Returns the item right after the last taken one, whatever that item's own flag says;
            // for [taken, not, taken, not] this is the fourth item. With nothing taken it returns
            // the first untaken item, and after a taken final item it returns null.
            IMenuCourseItem? lastCourseTaken = enrolledcourses.LastOrDefault(p => p.CourseTaken);
            if (lastCourseTaken == null)
            {
                return enrolledcourses.FirstOrDefault(p => p.CourseTaken == false);
            }
            else
            {
                int courseIndex = enrolledcourses.IndexOf(lastCourseTaken);
                if (courseIndex + 1 > enrolledcourses.Count - 1)
                {
                    return null;
                }
                else
                {
                    return enrolledcourses[courseIndex + 1];
                }
            }
        }

        /// <summary>
        /// The current course is marked taken first, so FindNextNotTakenEnrolledCourse sees it as
        /// the last taken item and flags the item after it. An unknown code changes no current item
        /// but still flags a next one.
        /// </summary>
        public void UpdateCompletedAndNextCourseTaken(ObservableCollection<IMenuCourseItem> enrolledcourses, string coursecode)
        {
            IMenuCourseItem currentcourse = GetCurrentEnrolledCourse(enrolledcourses, coursecode);
            if (currentcourse != null)
            {
                currentcourse.CourseTaken = true;
                currentcourse.NextCourse = false;
            }
            IMenuCourseItem nextcourse = FindNextNotTakenEnrolledCourse(enrolledcourses);
            if (nextcourse != null)
            {
                nextcourse.CourseTaken = false;
                nextcourse.NextCourse = true;
            }
        }

        public CourseTypes ConvertEnrolledCourseTypeToEnum(string coursetype)
        {
            CourseTypes playbackCourseType;
            // Matching is on the upper-cased text. Any other type, including SCB and BUILTIN, maps
            // to NONE.
            switch (coursetype.ToUpper())
            {
                case "CREATOR":
                    playbackCourseType = CourseTypes.CREATOR;
                    break;
                case "COMPANY":
                    playbackCourseType = CourseTypes.COMPANY;
                    break;
                case "STANDALONE-TEST":
                    playbackCourseType = CourseTypes.STANDALONETEST;
                    break;
                case "STANDALONE-EVAL":
                    playbackCourseType = CourseTypes.STANDALONEEVAL;
                    break;
                case "LINKED-TEST":
                    playbackCourseType = CourseTypes.LINKEDTEST;
                    break;
                case "LINKED-EVAL":
                    playbackCourseType = CourseTypes.LINKEDEVAL;
                    break;
                default:
                    playbackCourseType = CourseTypes.NONE;
                    break;
            }
            return playbackCourseType;
        }

    }
}

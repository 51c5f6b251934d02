/*
 * Turns a flat sequence of course menu items into the shapes the course menu shows: learning-plan,
 * category and playlist trees, a playlist group collection, and a flat list of all courses. The
 * tree builders return ObservableCollection<object>, so different node types can sit in one
 * collection. ClientMediaLocation and Locale are settable state available to every call.
 */
using Alchemy.Player.Domain;

using Alchemy.RestApi.Models;

using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BriraTix.Core.Infrastructure;

namespace BriraTix.Core.Interface
{
    public interface IMenuTreeBuilding
    {
        string ClientMediaLocation { get; set; }
        string Locale { get; set; }
        /// <summary>
        /// filterByActiveAssignments defaults to false and activeCourses to null, so callers may
        /// omit both.
        /// </summary>
        ObservableCollection<object> CreateLearningPlanTreeCollection(IEnumerable<IMenuCourseItem> menucourselist, ObservableCollection<Alchemy.Player.Domain.LearningPlan> learningPlans,
            ObservableCollection<Parent> parents, bool filterByActiveAssignments = false, IEnumerable<ActiveCourse> activeCourses = null);
        ObservableCollection<object> CreateCategoryTreeCollection(IEnumerable<IMenuCourseItem> menucourselist,
            IEnumerable<Icourse_config> builtincourselist
        );
        ObservableCollection<object> CreatePlaylistTreeCollection(IEnumerable<IMenuCourseItem> menucourselist, ObservableCollection<IDbPlaylist> playlist);
        ObservableCollection<object> CreatePlaylistGroupCollection(IEnumerable<IMenuCourseItem> menucourselist, ObservableCollection<IDbPlaylist> playlist);
        ObservableCollection<IMenuCourseItem> CreateAllTreeCollection(IEnumerable<IMenuCourseItem> menucourselist);

        /// <summary>
        /// downloadedCourseId is optional and defaults to null, as in AddCourseMenuTrees.
        /// </summary>
        void AddReloadCourseMenuTrees(IEnumerable<IMenuCourseItem> libraryMenuItems, string downloadedCourseId = null);
        void ReloadCourseMenuTrees(IEnumerable<IMenuCourseItem> libraryMenuItems);
        void AddCourseMenuTrees(IEnumerable<IMenuCourseItem> libraryMenuItems, string downloadedCourseId = null);
        string GetCourseIcon(IMenuCourseItem course, string _CourseType);
    }
}

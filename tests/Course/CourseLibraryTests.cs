/*
 * Checks the course library's playlists, playlist tree, categories and learning plans against a
 * fresh database per test. Each playlist test writes through one PlayList, then builds a second
 * one that loads from the same database, so its contents show what survives a restart. The
 * learning plan tests save REST models through DbLearningPlans and read them back in a configured
 * locale. The tree test runs MenuTree's sorting, insertion and lookup on an in-memory collection
 * only.
 */
extern alias course;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using course::BriraTix.Course.Model;
using BriraTix.Tests.Core;
using BriraTix.Tests.Data;
using Prism.Ioc;
using Xunit;
using Rest = Alchemy.RestApi.Models;

namespace BriraTix.Tests.CourseLibrary
{
    /// <summary>
    /// The course library's playlists and learning plans through the real repositories on a freshly created
    /// database, as the course module registers them.
    /// </summary>
    public sealed class CourseLibraryTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own database file,
        /// created and migrated, with reversed text standing in for encryption.
        /// </summary>
        private readonly PlayerDatabase _db = new PlayerDatabase(new ReversingEncryption()).Created();

        /// <summary>
        /// Deletes this test's database folder once the test ends.
        /// </summary>
        public void Dispose() => _db.Dispose();

        private PlayList NewPlayList()
        {
            // LoadPlaylists reads the stored rows into the list, so a second call to this helper
            // shows only what was saved, never what the first instance held in memory.
            var playList = new PlayList(_db.Get<IPlayListRepository>());
            playList.LoadPlaylists();
            return playList;
        }

        /// <summary>
        /// Maps each playlist name to its course codes in their stored order. Grouping compares
        /// names by exact case, so "Safety" and "SAFETY" would become two keys.
        /// </summary>
        private static Dictionary<string, string[]> Saved(PlayList playList) =>
            playList.GroupBy(p => p.Name).ToDictionary(g => g.Key, g => g.OrderBy(p => p.Order).Select(p => p.CourseCode).ToArray());

        [Fact]
        public void Playlists_saved_copied_renamed_overwritten_and_deleted_are_what_the_next_start_loads()
        {
            var playList = NewPlayList();
            playList.AddPlaylist("Safety", new[] { "C2", "C1" });
            playList.AddPlaylist("Forklift", new[] { "C3" });
            // Copy: the same courses under a new name.
            playList.AddPlaylist("Safety copy", playList.Where(p => p.Name == "Safety").OrderBy(p => p.Order).Select(p => p.CourseCode));
            playList.RenamePlaylist("Forklift", "Forklift basics");
            // Saving under an existing name in another casing overwrites that playlist and takes the new spelling.
            playList.UpdatePlaylist("SAFETY", new[] { "C4" });
            playList.RemovePlaylist("Safety copy");

            // Safety copy is removed, Forklift is renamed, and Safety is replaced by SAFETY
            // holding only C4, so two playlists remain.
            var expected = new Dictionary<string, string[]> { ["Forklift basics"] = new[] { "C3" }, ["SAFETY"] = new[] { "C4" } };
            Assert.Equal(expected, Saved(playList));
            // The same two playlists come back from a freshly loaded instance, which shows every
            // step was written to the database.
            Assert.Equal(expected, Saved(NewPlayList()));
            // The lookup ignores case: "forklift BASICS" finds "Forklift basics", while the
            // deleted copy is gone.
            Assert.True(playList.PlaylistExist("forklift BASICS"));
            Assert.False(playList.PlaylistExist("Safety copy"));
        }

        [Fact]
        public void The_last_playlist_is_overwritten_on_each_save_and_restored_from_the_database()
        {
            var playList = NewPlayList();
            playList.AddPlaylist("Last Playlist", new[] { "C1" });
            playList.UpdatePlaylist("Last Playlist", new[] { "C5", "C1", "C2" });

            var restored = NewPlayList();

            // The restored list holds C5, C1, C2 in the order of the last save, not the C1 of the
            // first.
            Assert.Equal(new[] { "C5", "C1", "C2" }, Saved(restored)["Last Playlist"]);
            // A single key means the update replaced the playlist instead of adding a second one
            // with the same name.
            Assert.Single(Saved(restored));
        }

        [Fact]
        public void Self_service_choices_reach_the_database_the_rows_and_the_playlist_tree()
        {
            var playList = NewPlayList();
            playList.AddPlaylist("Safety", new[] { "C1", "C2" });
            playList.AddPlaylist("Forklift", new[] { "C3" });
            var tree = new ObservableCollection<object> { new TreeItem("Forklift"), new TreeItem("Safety") };
            // The tree is registered by name in the same container that is passed to the update
            // below. The tree flags asserted afterwards can only have changed through what the
            // update reaches there.
            _db.Container.RegisterInstance(tree, "PlaylistTree");

            playList.UpdatePlaylist(new Dictionary<string, bool> { ["Safety"] = true, ["Forklift"] = false }, _db.Container);

            Assert.All(playList.Where(p => p.Name == "Safety"), p => Assert.True(p.IsInSelfService));
            // tree[1] is Safety and tree[0] is Forklift, following the order they were added
            // above.
            Assert.True(((ITreeItem)tree[1]).IsInSelfService);
            Assert.False(((ITreeItem)tree[0]).IsInSelfService);
            // Reloaded rows sorted by course code: C1 and C2 belong to Safety (true) and C3 to
            // Forklift (false).
            Assert.Equal(new[] { true, true, false }, NewPlayList().OrderBy(p => p.CourseCode).Select(p => p.IsInSelfService));
        }

        [Fact]
        public void The_playlist_tree_keeps_name_order_without_regard_to_case()
        {
            var menuTree = new MenuTree();
            var tree = new ObservableCollection<object> { new TreeItem("delta"), new TreeItem("Alpha"), new TreeItem("charlie") };

            // After sorting, "Alpha" comes before "charlie" and "delta" even though the names
            // differ in case.
            menuTree.BubbleSort(tree);
            Assert.Equal(new[] { "Alpha", "charlie", "delta" }, tree.Cast<ITreeItem>().Select(t => t.ItemName));

            // Each insertion index comes from FindSpotInListToInsertNewName. "Bravo" lands at 1,
            // between Alpha and charlie, and "zulu" lands at the end, so the list stays in order
            // without another sort.
            tree.Insert(menuTree.FindSpotInListToInsertNewName("Bravo", tree), new TreeItem("Bravo"));
            tree.Insert(menuTree.FindSpotInListToInsertNewName("zulu", tree), new TreeItem("zulu"));
            Assert.Equal(new[] { "Alpha", "Bravo", "charlie", "delta", "zulu" }, tree.Cast<ITreeItem>().Select(t => t.ItemName));

            // FindName ignores case: "CHARLIE" matches "charlie" at index 2, and a name that is
            // not in the list gives -1.
            Assert.Equal(2, menuTree.FindName("CHARLIE", tree));
            Assert.Equal(-1, menuTree.FindName("echo", tree));
        }

        [Fact]
        public void A_category_without_a_translation_list_is_saved_with_the_others()
        {
            // The second category leaves translated_names unset. Saving must still store it, and
            // it must still keep the first category's German translation.
            new DbCategory(_db.Get<ICourseRepository>(), new RecordingLogger()).SaveToDb(new[]
            {
                new Rest.Category { id = 1, name = "Safety", order = 1, translated_names = new List<Rest.Translation> { new() { locale = "de-DE", name = "Sicherheit" } } },
                new Rest.Category { id = 2, name = "Welding", order = 2 }
            });

            Assert.Equal(new[] { "Safety", "Welding" }, _db.Column("select Name from CourseCategories order by Id"));
            Assert.Equal("Sicherheit", _db.Get<ICourseRepository>().GetTranslatedCategoryByName("de-DE", "Safety"));
        }

        /// <summary>
        /// Builds a plan that started 30 days ago, with the end date and grace days given. Its
        /// single requirement has id id × 10 (10 for plan 1) and a parent course with id 7 as its
        /// details. Each translation pair becomes one translated name.
        /// </summary>
        private static Rest.LearningPlan Plan(int id, string name, DateTime? end, int? graceDays, params (string Locale, string Name)[] translations) => new()
        {
            id = id,
            code = "LP" + id,
            name = name,
            fixed_rules = new Rest.FixedRules { start_date = DateTime.Now.AddDays(-30), end_date = end },
            grace_period_days = graceDays,
            translated_names = translations.Select(t => new Rest.Translation { locale = t.Locale, name = t.Name }).ToList(),
            requirements = new List<Rest.Requirement>
            {
                new() { id = id * 10, type = "parent", name = "Requirement", details = new Rest.ParentCourse { id = 7 }, priority = 2 }
            }
        };

        /// <summary>
        /// The "//startup//locale" config value is the UI locale, and plan names are resolved in
        /// it. Each call builds a new DbLearningPlans, so nothing is carried over between the save
        /// and the read except the database.
        /// </summary>
        private DbLearningPlans LearningPlans(string locale)
        {
            var config = new MemoryConfig();
            config.Values["//startup//locale"] = locale;
            return new DbLearningPlans(config, _db.Get<ILearningPlanRepository>(), new RecordingLogger());
        }

        [Fact]
        public void Learning_plans_past_their_end_date_and_grace_days_are_left_out()
        {
            var now = DateTime.Now;
            LearningPlans("en-US").SaveToDb(new[]
            {
                Plan(1, "Ended yesterday", now.AddDays(-1), null),
                Plan(2, "Ended yesterday, three grace days", now.AddDays(-1), 3),
                Plan(3, "Ended four days ago, three grace days", now.AddDays(-4), 3),
                Plan(4, "No end date", null, null),
                Plan(5, "Ends next week", now.AddDays(7), 0)
            }, false);

            var plans = LearningPlans("en-US").GetLearningPlansNotExpired();

            // Plan 1 ended yesterday with no grace and is left out. Plan 2 ended yesterday, and
            // three grace days keep it until two days from now. Plan 3 ended four days ago, so its
            // three grace days ran out yesterday. Plans 4 and 5 have not ended. The names come
            // back sorted.
            Assert.Equal(new[] { "Ended yesterday, three grace days", "Ends next week", "No end date" }, plans.Select(p => p.Name));
            // ParentID 7 is read from each requirement's parent details, because the requirement
            // row holds no parent id of its own.
            Assert.All(plans, p => Assert.Equal(7L, p.LearningPlanRequirements.Single().ParentID));
        }

        [Fact]
        public void Learning_plans_are_named_in_the_ui_locale_sorted_by_that_name_and_keep_their_self_service_choice()
        {
            LearningPlans("de-DE").SaveToDb(new[]
            {
                Plan(1, "Safety", null, null, ("de-DE", "Sicherheit")),
                Plan(2, "Welding", null, null, ("fr-FR", "Soudure"))
            }, true);
            var saved = LearningPlans("de-DE").GetLearningPlansNotExpired();
            // A new plan from the next refresh starts hidden from self-service; the known ones keep their choice.
            LearningPlans("de-DE").SaveToDb(new[]
            {
                Plan(1, "Safety", null, null, ("de-DE", "Sicherheit")),
                Plan(2, "Welding", null, null, ("fr-FR", "Soudure")),
                Plan(3, "Cranes", null, null)
            }, false);

            var plans = LearningPlans("de-DE").GetLearningPlansNotExpired();

            // Plan 1 has a de-DE translation and shows as "Sicherheit". Plan 2 has only fr-FR, so
            // it keeps its own name. Sorting by the shown name puts Sicherheit before Welding.
            Assert.Equal(new[] { "Sicherheit", "Welding" }, saved.Select(p => p.Name));
            // A null display flag becomes -1 so it would show up in the comparison. Plans 1 and 2
            // keep the 1 from the first save made with true. Cranes first appears in the save made
            // with false and gets 0.
            Assert.Equal(new[] { ("Cranes", 0L), ("Sicherheit", 1L), ("Welding", 1L) },
                plans.Select(p => (p.Name, p.Display_In_SelfService ?? -1)));
        }
    }
}

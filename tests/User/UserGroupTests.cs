/*
 * Tests the user module's DbUser, GroupList, UserTreeBuilding and UserTree directly on a
 * PlayerDatabase. Results are checked through the same classes or with raw SQL through _db.Column.
 * xUnit makes a new instance of the class for each test, so each test starts on its own freshly
 * created database. Most tests seed it with the two learners from AddLearners.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using BriraTix.Tests.Data;
using BriraTix.User.Model;
using Xunit;

namespace BriraTix.Tests.User
{
    /// <summary>
    /// The learner list, the facilitator and the saved groups of the user module, through the
    /// classes UserModule registers ("DBuser", "GroupList", "UserTreeBuilding") on a fresh database.
    /// </summary>
    public sealed class UserGroupTests : System.IDisposable
    {
        /// <summary>
        /// Created per test instance and released in Dispose.
        /// </summary>
        private readonly PlayerDatabase _db = new PlayerDatabase(new ReversingEncryption()).Created();

        public void Dispose() => _db.Dispose();

        /// <summary>
        /// A new DbUser on every access, so each call reads the database afresh and carries no
        /// state between calls.
        /// </summary>
        private IDbUser DBuser => new DbUser(_db.Get<IFacilitatorRepository>(), _db.Get<IStudentRepository>());

        private GroupList Groups() => new GroupList(_db.Get<IUserGroupRepository>());

        private void AddLearners()
        {
            // Only E200 is stored with New set to 1, which is read back as New true.
            _db.Get<IStudentRepository>().AddStudents(new[]
            {
                new Student { StudentNumber = "E100", FirstName = "Ann", LastName = "Lee", New = 0, BarcodeID2 = "B-100" },
                new Student { StudentNumber = "E200", FirstName = "Bo", LastName = "Ray", New = 1, Worksite = "North" },
            });
        }

        [Fact]
        public void Users_are_loaded_from_the_database()
        {
            AddLearners();

            var users = DBuser.GetUsersFromDB().OrderBy(u => u.StudentNumber).ToList();

            Assert.Equal(new[] { ("E100", "Ann", "Lee", false), ("E200", "Bo", "Ray", true) },
                users.Select(u => (u.StudentNumber, u.FirstName, u.LastName, u.New)));
            Assert.Equal("B-100", users[0].BarcodeID2);
            Assert.Equal("North", users[1].Worksite);
        }

        [Fact]
        public void A_download_replaces_the_learners_and_keeps_a_new_user_the_server_does_not_know()
        {
            AddLearners();
            // Saved as the new-user form saves it.
            _db.Get<IStudentRepository>().AddStudent(new Student { StudentNumber = "N1", LastName = "New", FirstName = "Nia", New = 1, Worksite = "North" });
            // E100 is absent from this answer, so it is dropped. "e200" arrives in lower case and
            // is stored that way with New false. N1 is not in the answer but is kept, still New.
            var answer = XElement.Parse(@"<Envelope><Body><Students>
                <Student><StudentNumber>E300</StudentNumber><LastName>Cho</LastName><FirstName>Cy</FirstName><BarcodeID1>B-300</BarcodeID1></Student>
                <Student><StudentNumber>e200</StudentNumber><LastName>Ray</LastName><FirstName>Bo</FirstName></Student>
            </Students></Body></Envelope>");

            DBuser.SaveToDB(answer);

            // Ordinal order puts upper-case letters before lower-case, giving E300, N1, then e200.
            var users = DBuser.GetUsersFromDB().OrderBy(u => u.StudentNumber, System.StringComparer.Ordinal).ToList();
            Assert.Equal(new[] { ("E300", false), ("N1", true), ("e200", false) }, users.Select(u => (u.StudentNumber, u.New)));
            Assert.Equal("B-300", users[0].BarcodeID1);
        }

        [Fact]
        public void The_facilitator_is_enrolled_replaced_and_cleared()
        {
            AddLearners();
            var users = DBuser.GetUsersFromDB().OrderBy(u => u.StudentNumber).ToList();
            Assert.Null(DBuser.GetFacilitatorFromDB());

            users[0].UpdateFacilitatorEnrollment(true);
            // Each GetFacilitatorFromDB call here builds a new DbUser and queries again.
            Assert.Equal(("E100", "Ann", true), (DBuser.GetFacilitatorFromDB().StudentNumber, DBuser.GetFacilitatorFromDB().FirstName, DBuser.GetFacilitatorFromDB().IsFacilitator));

            users[1].UpdateFacilitatorEnrollment(true);
            Assert.Equal("E200", DBuser.GetFacilitatorFromDB().StudentNumber);
            // Enrolling a second user replaces the facilitator, so the table still holds one row.
            Assert.Equal(new[] { "1" }, _db.Column("select count(*) from Facilitator"));

            users[1].UpdateFacilitatorEnrollment(false);
            Assert.Null(DBuser.GetFacilitatorFromDB());
            // Clearing enrollment also updates the user object itself.
            Assert.False(users[1].IsFacilitator);
        }

        [Fact]
        public void Groups_are_saved_copied_renamed_updated_trimmed_deleted_and_restored()
        {
            AddLearners();
            var users = DBuser.GetUsersFromDB().OrderBy(u => u.StudentNumber).ToList();
            // These Remote values come back as UserRemote on the restored group rows.
            users[0].Remote = "7";
            users[1].Remote = "8";
            var groups = Groups();
            // LoadGroups returns 0 on an empty database.
            Assert.Equal(0, groups.LoadGroups());

            groups.AddGroup("Last Group", new ObservableCollection<IDbUser>(users));
            groups.AddGroup("Morning", new ObservableCollection<IDbUser> { users[0] });
            groups.AddGroup("Morning copy", new ObservableCollection<IDbUser> { users[0] });
            // Names are matched case-insensitively. Tracing the calls: "MORNING" finds "Morning"
            // and renames it to "Evening"; UpdateGroup stores the name as given, "evening", with
            // E200 only; E100 leaves "Last Group", whose name keeps its case; and "morning COPY"
            // is removed. That leaves two groups, each holding E200 with remote 8.
            groups.RenameGroup("MORNING", "Evening");
            groups.UpdateGroup("evening", new ObservableCollection<IDbUser> { users[1] });
            groups.DeleteUserFromGroup("LAST GROUP", "E100");
            groups.RemoveGroup("morning COPY");

            var restored = Groups();
            Assert.Equal(2, restored.LoadGroups());
            Assert.Equal(new[] { ("Last Group", "E200", "8"), ("evening", "E200", "8") },
                restored.Select(g => (g.GroupName, g.StudentNumber, g.UserRemote)).OrderBy(g => g.GroupName, System.StringComparer.Ordinal));
            Assert.True(restored.IsUserInGroup("E200", "Evening"));
            Assert.False(restored.GroupExist("Morning copy"));
            // User_Group holds one row per group name.
            Assert.Equal(new[] { "Last Group", "evening" }, _db.Column("select Name from User_Group order by Name"));
        }

        [Fact]
        public void The_group_tree_holds_the_listed_learners_of_each_group_and_sorts_by_name()
        {
            var ann = new DbUser { StudentNumber = "E100" };
            var bo = new DbUser { StudentNumber = "E200" };
            var rows = new ObservableCollection<IDbGroup>();
            foreach (var (group, number) in new[] { ("Team", "E100"), ("Team", "E200"), ("Team", "GONE"), ("alpha", "E200") })
            {
                var row = new DbGroup();
                // Team rows get group id 1 and alpha gets 2; "GONE" matches none of the listed
                // users.
                row.Populate(group == "Team" ? 1 : 2, group, number, "M");
                rows.Add(row);
            }

            // The tree keeps groups in order of first appearance and holds the same user objects.
            // It drops numbers not in the user list, so Team holds ann and bo only.
            var tree = new UserTreeBuilding(_db.Logger).CreateGroupTreeCollection(rows, new ObservableCollection<IDbUser> { ann, bo });

            Assert.Equal(new[] { "Team", "alpha" }, tree.Select(t => t.ItemName));
            Assert.Equal(new IDbUser[] { ann, bo }, tree[0].GroupItems);
            Assert.Same(bo, Assert.Single(tree[1].GroupItems));
            var userTree = new UserTree();
            // Sorts in place, ignoring case: ordinal order would put "Team" before "alpha",
            // because 'T' sorts before 'a'.
            userTree.BubbleSort(tree);
            Assert.Equal(new[] { "alpha", "Team" }, tree.Select(t => t.ItemName));
            // FindName ignores case and returns the index, or -1 when no group matches.
            Assert.Equal(1, userTree.FindName("TEAM", tree));
            Assert.Equal(-1, userTree.FindName("Gone", tree));
        }
    }
}

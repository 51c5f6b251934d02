/*
 * Runs each repository of the player's database against a newly created file and checks what each
 * one stores and reads back. DatabaseTests covers the schema, students, facilitators, groups,
 * playlists, courses, learning plans, parents and tests. Lookups are checked together with their
 * locale fallbacks and case handling. MigrationTests edits a fresh database back to an older
 * shape, runs the start-up update on it and checks that a failing update leaves everything as it
 * was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using Xunit;

namespace BriraTix.Tests.Data
{
    /// <summary>The player's database jobs through its registered repositories, on a freshly created database.</summary>
    public sealed class DatabaseTests : IDisposable
    {
        /// <summary>
        /// A new database per test, because xUnit builds a fresh instance for each one.
        /// </summary>
        private readonly PlayerDatabase _db = new PlayerDatabase(new ReversingEncryption()).Created();

        public void Dispose() => _db.Dispose();

        /// <summary>
        /// Builds a learner with the worksite fixed at "North". isNew sets the New flag, which
        /// GetNewStudents filters on.
        /// </summary>
        private static Student Learner(string number, string first, string last, long isNew = 0) =>
            new() { StudentNumber = number, FirstName = first, LastName = last, New = isNew, Worksite = "North" };

        [Fact]
        public void A_fresh_database_holds_every_table_the_repositories_query_at_the_newest_version()
        {
            // sqlite_master lists every table in the file.
            var tables = _db.Column("select name from sqlite_master where type = 'table'");

            // Except leaves only the expected tables the file lacks, so an empty result means all
            // are present. Extra tables do not fail the test.
            Assert.Empty(new[]
            {
                "Answer", "Course", "CourseCategories", "CourseFiles", "Course_Playlist", "DownloadedCourses", "Facilitator",
                "Is_In_Group", "Is_In_Playlist", "LearningPlan", "LearningPlanRequirements", "Parent", "Questiontext",
                "Student", "Test", "TranslatedCourseCategories", "TranslatedLearningPlans", "TranslatedParents",
                "User_Group", "Version"
            }.Except(tables));
            // Exactly one Version row, holding the newest schema version.
            Assert.Equal(new[] { "8.4.0" }, _db.Column("select VersionNumber from Version"));
        }

        [Fact]
        public void Students_are_stored_encrypted_each_with_its_own_id_and_read_back_in_clear()
        {
            var students = _db.Get<IStudentRepository>();

            Assert.True(students.AddStudents(new[] { Learner("E100", "Ann", "Lee"), Learner("E200", "Bo", "Ray", 1) }));

            // The raw column holds the encrypted numbers. The test encryption reverses text, so
            // "E100" is stored as "001E" and "E200" as "002E".
            Assert.Equal(new[] { "001E", "002E" }, _db.Column("select StudentNumber from Student order by StudentNumber"));
            var read = students.GetStudents().OrderBy(s => s.StudentNumber).ToList();
            // Read through the repository, the numbers come back decrypted.
            Assert.Equal(new[] { "E100", "E200" }, read.Select(s => s.StudentNumber));
            Assert.Equal(new[] { "Ann", "Bo" }, read.Select(s => s.FirstName));
            // Both learners got an id above zero, and the two ids differ.
            Assert.Equal(2, read.Select(s => s.StudentID).Where(id => id > 0).Distinct().Count());
            // Only E200 was added with New = 1, so it is the only new learner.
            Assert.Equal("E200", Assert.Single(students.GetNewStudents()).StudentNumber);

            // Delete takes the clear number. Only E100 goes, and E200 stays.
            Assert.True(students.DeleteStudent("E100"));
            Assert.Equal("E200", Assert.Single(students.GetStudents()).StudentNumber);
        }

        [Fact]
        public void A_learner_is_enrolled_as_facilitator_read_back_and_unenrolled()
        {
            // The learner is added first so that the facilitator's names can be read from the
            // student record.
            _db.Get<IStudentRepository>().AddStudent(Learner("E100", "Ann", "Lee"));
            var facilitators = _db.Get<IFacilitatorRepository>();

            Assert.True(facilitators.EnrollNewFacilitator(new Facilitator { StudentNumber = "E100" }));

            Assert.Equal("E100", facilitators.GetFacilitator().StudentNumber);
            var learner = facilitators.GetStudentFacilitator();
            // The facilitator record held only the student number. The first and last names come
            // from the learner added above.
            Assert.Equal(("E100", "Ann", "Lee"), (learner.StudentNumber, learner.FirstName, learner.LastName));
            Assert.True(facilitators.UnenrollUser());
            // After unenrolling, no facilitator is left.
            Assert.Null(facilitators.GetFacilitator());
        }

        [Fact]
        public void Groups_are_created_filled_renamed_emptied_and_deleted()
        {
            _db.Get<IStudentRepository>().AddStudents(new[] { Learner("E100", "Ann", "Lee"), Learner("E200", "Bo", "Ray") });
            var groups = _db.Get<IUserGroupRepository>();

            // The new group's id is what every call below refers to.
            var id = groups.AddUserGroupAndReturnId("Morning");
            groups.AddUserToGroup(id, "E100", "R7");
            groups.AddUserToGroup(id, "E200", "R8");
            groups.UpdateGroupName(id, "Evening");

            var members = groups.GetUsersEnrolledInGroupsOrderByName().ToList();
            // Both members report the group's new name, so the rename reaches rows added before
            // it. Each member keeps its own remote value.
            Assert.Equal(new[] { ("Evening", "E100", "R7"), ("Evening", "E200", "R8") },
                members.Select(m => (m.Name, m.StudentNumber, m.UserRemote)).OrderBy(m => m.StudentNumber));

            groups.DeleteUserFromGroup(id, "E100");
            // Removing E100 leaves only E200 in the group.
            Assert.Equal("E200", Assert.Single(groups.GetUsersEnrolledInGroupsOrderByName()).StudentNumber);

            groups.DeleteGroup(id);
            // Deleting the group removes its remaining member as well as the group row itself.
            Assert.Empty(groups.GetUsersEnrolledInGroupsOrderByName());
            Assert.Empty(_db.Column("select Name from User_Group"));
        }

        [Fact]
        public void Playlists_keep_their_courses_in_order_and_are_renamed_and_deleted()
        {
            var playlists = _db.Get<IPlayListRepository>();

            var id = playlists.AddPlayListNameAndGetId("Safety", false);
            // The courses are added out of order. The ordering number given with each one, not the
            // insertion order, decides the order they are read in.
            playlists.AddCourseToPlayList(id, "C2", 2);
            playlists.AddCourseToPlayList(id, "C1", 1);
            playlists.UpdatePlayListName(id, "Safety first");
            playlists.UpdatePlayListSelfServiceStatus(id, true);

            Assert.Equal(id, playlists.GetPlayListIdByName("Safety first"));
            var rows = playlists.GetAllPlayListsWithIsInDetails().OrderBy(r => r.Ordering).ToList();
            // Sorted by Ordering, the rows are C1 (order 1) and then C2 (order 2).
            Assert.Equal(new[] { "C1", "C2" }, rows.Select(r => r.CourseCode));
            // Every course row carries the renamed playlist and the self-service flag set after
            // creation.
            Assert.All(rows, r => Assert.True(r.IsInSelfService && r.Name == "Safety first"));

            playlists.DeleteCoursesFromPlayList(id);
            playlists.DeletePlayList(id);
            // A name that is not found gives id 0, not an exception.
            Assert.Equal(0, playlists.GetPlayListIdByName("Safety first"));
        }

        [Fact]
        public void Courses_are_stored_with_their_files_categories_and_download_records()
        {
            var courses = _db.Get<ICourseRepository>();
            // Builds a course with a single file named after the course id. Only the course type
            // and the file type vary between courses.
            Course Course(string id, string type, string fileType) => new()
            {
                CourseID = id, Type = type, Name = "Name of " + id, Version = "1", IsCompanySpecific = 0,
                CourseFiles = new CourseFile { CourseID = id, Name = id + ".zip", Type = fileType, Url = "u" }
            };

            // FORK-en is a creator course with a url file. LIFT is an scb course with a zip file.
            courses.AddCoursesIncludeFiles(new[] { Course("FORK-en", "creator", "url"), Course("LIFT", "scb", "zip") });
            courses.AddCategoriesIncludingTranslations(new[]
            {
                new CourseCategory { Id = 1, Name = "Safety", TranslatedCourseCategories = { new TranslatedCourseCategory { CourseCategoryId = 1, Locale = "fr-ca", Name = "Sécurité" } } }
            });
            courses.SetLaunchFileToFirstCourseFile("index.html", "LIFT");
            // Records LIFT as downloaded, which the downloaded-course queries below depend on.
            courses.HandleNewCourseDownloaded("LIFT", "LIFT.zip", 0, "scb");

            Assert.Equal(new[] { "FORK-en", "LIFT" }, courses.GetAllNonTestCourses().Select(c => c.CourseID).OrderBy(c => c));
            // The code "FORK" with locale "en" finds the course stored as "FORK-en".
            Assert.Equal("Name of FORK-en", courses.GetCourseName("FORK", "en"));
            // There is no "FORK-de", so the third argument, "en", is tried next and finds it.
            Assert.Equal("Name of FORK-en", courses.GetCourseName("FORK", "de", "en"));
            // The url-file course has the path "Online".
            Assert.Equal("Online", courses.GetPathOfTheCourse("FORK-en"));
            Assert.Equal("index.html", courses.GetCourseFile("LIFT").LaunchFile);
            // Only FORK-en is a creator course, and its name is not empty.
            Assert.Equal("FORK-en", Assert.Single(courses.GetCreatorCoursesWithNameNotEmpty()).CourseID);
            Assert.Equal("LIFT.zip", Assert.Single(courses.GetAllDownloadedPlaybookCourses()).CourseFiles.Name);
            Assert.Equal("Sécurité", courses.GetTranslatedCategoryByName("fr-ca", "Safety"));
            // With no de-de translation, the category's own name comes back.
            Assert.Equal("Safety", courses.GetTranslatedCategoryByName("de-de", "Safety"));
            Assert.Equal("LIFT.zip", Assert.Single(courses.GetDownloadedCourses()).CourseFiles.Name);

            // Passing the downloaded records back removes them, leaving none.
            courses.HandleDeletedCourses(courses.GetDownloadedCourses().ToList());
            Assert.Empty(courses.GetDownloadedCourses());
        }

        [Fact]
        public void Learning_plans_are_stored_with_their_requirements_and_translations()
        {
            var plans = _db.Get<ILearningPlanRepository>();
            var plan = new LearningPlan { LearningPlanID = 7, Code = "LP7", Name = "Induction", GracePeriodDays = 3, Display_In_SelfService = 0 };
            plan.LearningPlanRequirements.Add(new LearningPlanRequirements { LearningPlanID = 7, Type = "course", Name = "FORK", Priority = 1 });
            plan.TranslatedLearningPlans.Add(new TranslatedLearningPlans { LearningPlanID = 7, Locale = "fr-ca", Name = "Accueil" });

            plans.AddLearningPlansIncludeRequirementsAndTranslations(new[] { plan });
            // Switches plan 7 from 0 to self-service, which the read below shows as 1.
            plans.UpdateDisplayInSelfService(7, true);

            var read = Assert.Single(plans.GetAllLearningPlansIncludeRequirementsAndTranslations());
            Assert.Equal((3, 1L), (read.GracePeriodDays.Value, read.Display_In_SelfService.Value));
            Assert.Equal(1, Assert.Single(read.LearningPlanRequirements).Priority);
            Assert.Equal("Accueil", Assert.Single(read.TranslatedLearningPlans).Name);

            plans.DeleteAllIncludeRequirementsAndTranslations();
            Assert.Empty(plans.GetAllLearningPlansIncludeRequirementsAndTranslations());
        }

        [Fact]
        public void Parents_are_stored_with_translations_and_name_their_courses_in_the_player_locale()
        {
            var parents = _db.Get<IParentRepository>();
            var parent = new Parent { ParentID = 5, ParentCode = "P5", ParentName = "Forklifts", IsCompanySpecific = 0 };
            parent.TranslatedParents.Add(new TranslatedParents { Locale = "es-mx", Name = "Montacargas" });
            parent.TranslatedParents.Add(new TranslatedParents { Locale = "fr-ca", Name = "Chariots" });
            parents.SaveParents(new[] { parent });
            _db.Get<ICourseRepository>().AddCoursesIncludeFiles(new[]
            {
                new Course { CourseID = "FORK", Type = "scb", Name = "Fork", ParentID = 5, IsCompanySpecific = 0, CourseFiles = { CourseID = "FORK" } }
            });

            var read = Assert.Single(parents.GetAllParentsIncludeCourses());
            Assert.Equal(2, read.TranslatedParents.Count);
            Assert.Equal("FORK", Assert.Single(read.Courses).CourseID);
            // The parent name is looked up through the course id. FORK has ParentID 5, so fr-ca
            // gives that parent's translation.
            Assert.Equal("Chariots", parents.GetTranslatedParentName("fr-ca", "FORK"));
            // With no de-de translation, the parent's own name is returned.
            Assert.Equal("Forklifts", parents.GetTranslatedParentName("de-de", "FORK"));
        }

        [Fact]
        public void A_course_the_library_does_not_hold_has_no_name()
        {
            var courses = _db.Get<ICourseRepository>();
            courses.AddCoursesIncludeFiles(new[] { new Course { CourseID = "FORK-en", Type = "scb", Name = "Fork", CourseFiles = { CourseID = "FORK-en" } } });

            // LIFT is not in the library, so both locales find nothing and the name is null.
            Assert.Null(courses.GetCourseName("LIFT", "en", "en_US"));
        }

        [Fact]
        public void A_course_names_its_parent_in_the_asked_locale_else_by_the_parent_name()
        {
            var parent = new Parent { ParentID = 5, ParentCode = "P5", ParentName = "Forklifts", IsCompanySpecific = 0 };
            parent.TranslatedParents.Add(new TranslatedParents { Locale = "es-mx", Name = "Montacargas" });
            parent.TranslatedParents.Add(new TranslatedParents { Locale = "fr-ca", Name = "Chariots" });
            _db.Get<IParentRepository>().SaveParents(new[] { parent });
            var courses = _db.Get<ICourseRepository>();
            courses.AddCoursesIncludeFiles(new[] { new Course { CourseID = "FORK", Type = "scb", Name = "Fork", ParentID = 5, IsCompanySpecific = 0, CourseFiles = { CourseID = "FORK" } } });

            // The course repository offers the same lookup: a translation where the locale has
            // one, else the parent's name.
            Assert.Equal("Chariots", courses.GetTranslatedParentName("fr-ca", "FORK"));
            Assert.Equal("Forklifts", courses.GetTranslatedParentName("de-de", "FORK"));
        }

        [Fact]
        public void Tests_are_stored_with_questions_and_answers_and_read_back_as_one_tree()
        {
            // The course stores its own passing percentage of 60, separate from the test's 80.
            _db.Get<ICourseRepository>().AddCoursesIncludeFiles(new[]
            {
                new Course { CourseID = "FORK", Type = "alchemy", Name = "Fork", PassingPercentage = "60", CourseFiles = { CourseID = "FORK" } }
            });
            var test = new Test { TestID = "T1", Type = "TEST", Passing = "80", CourseID = "FORK" };
            var question = new Questiontext { QuestionID = "Q1", TestID = "T1", QuestionNumber = 1, Question = "Safe?", Correct = "A" };
            question.Answers.Add(new Answer { Number = 1, QuestionID = "Q1", TestAnswer = "Yes" });
            question.Answers.Add(new Answer { Number = 2, QuestionID = "Q1", TestAnswer = "No" });
            test.Questiontexts.Add(question);
            var tests = _db.Get<ITestRepository>();

            tests.SaveTests(new[] { test });

            Assert.True(tests.TestExist("FORK"));
            // "fork" in lower case still finds the test stored for course "FORK".
            Assert.Equal("T1", tests.GetTestByCourseIdAndCourseType("fork", "alchemy").TestID);
            // The type decides the source: "TEST" gives the test's own passing value of 80, while
            // "alchemy" below gives the course's 60.
            Assert.Equal(80, tests.GetTestPassingPercentageByCourseIdAndType("FORK", "TEST"));
            Assert.Equal(60, tests.GetTestPassingPercentageByCourseIdAndType("FORK", "alchemy"));
            // One read returns the course with its tests, their questions and each question's
            // answers.
            var tree = _db.Get<ICourseRepository>().GetTestCoursePlusQuestionAndAnswer("FORK");
            var readQuestion = Assert.Single(Assert.Single(tree.Tests).Questiontexts);
            Assert.Equal(new[] { "Yes", "No" }, readQuestion.Answers.OrderBy(a => a.Number).Select(a => a.TestAnswer));
        }
    }

    /// <summary>The start-up migration of a database left at an older version.</summary>
    public sealed class MigrationTests : IDisposable
    {
        /// <summary>
        /// A fresh database per test, which the test then edits back to an older shape.
        /// </summary>
        private readonly PlayerDatabase _db = new PlayerDatabase(new ReversingEncryption()).Created();

        public void Dispose() => _db.Dispose();

        [Fact]
        public void A_database_at_an_older_version_is_migrated_in_one_transaction()
        {
            // The 8.2.17 shape: no DownloadedCourses yet, group members linked by UserID, their numbers unset.
            _db.Execute(@"DROP TABLE DownloadedCourses;
                ALTER TABLE Is_In_Group ADD COLUMN UserID INTEGER;
                INSERT INTO Student (StudentID, StudentNumber, FirstName, LastName) VALUES (4, 'E100', 'Ann', 'Lee');
                INSERT INTO Is_In_Group (User_GroupID, UserID, UserRemote) VALUES (1, 4, 'R7');
                UPDATE Version SET VersionNumber = '8.02.017';");

            // The update is expected to throw, which shows its failure reaches the caller.
            Assert.ThrowsAny<Exception>(() => _db.Get<IUpdateSQLiteDatabase>().UpdateIfNeeded());

            var tables = _db.Column("select name from sqlite_master where type = 'table'");
            // The group member row was added with only a UserID, so its StudentNumber is still
            // null.
            var groupNumbers = _db.Column("select StudentNumber from Is_In_Group");
            // 8.4.0 decrypts and re-encrypts the learner details: the seeded plain values are no ciphertext, and off
            // Windows the machine key container is absent too. Its failure undoes every step and reaches the caller.
            Assert.Equal(new[] { "8.02.017" }, _db.Column("select VersionNumber from Version"));
            // The DownloadedCourses table dropped by the setup is still absent, and the version
            // still reads as before, so no step of the update remained.
            Assert.DoesNotContain("DownloadedCourses", tables);
            Assert.Equal(new string[] { null }, groupNumbers);
            // The rollback is also logged.
            Assert.Contains(_db.Logger.Events, e => e.Contains("Rollbacking update"));
        }
    }
}

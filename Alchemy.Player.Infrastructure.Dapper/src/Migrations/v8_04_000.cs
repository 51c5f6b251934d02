/*
 * Strips the foreign keys from a set of tables by rebuilding each one, then rewrites the encrypted
 * learner fields in Student and Is_In_Group. RunUpdate first runs the whole Script on the
 * migration transaction's connection, so every table is in its new shape before any learner data
 * is touched. It then reads all Student rows, sends each value through one shared
 * DataEncryptionService, and writes the rows back by StudentID. After that it does the same for
 * Is_In_Group.StudentNumber, keyed by Is_In_GroupID. The rebuilt Is_In_Group keeps only
 * Is_In_GroupID, User_GroupID, StudentNumber and UserRemote, so its UserID column is gone
 * afterwards. The v8_03_004 backfill, which reads UserID, has to run before this step.
 */
using System.Data;
using Dapper;
using BriraTix.Core.Infrastructure;
using Version = BriraTix.Core.Models.Version;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations
{
    /// <summary>
    /// Rebuilds many tables without their foreign keys, then re-encrypts the learner details and
    /// the group learner numbers.
    /// </summary>
    public class v8_04_000 : Migration
    {
        /// <summary>
        /// A new Version object is built each time this property is read. The string "8_04_000" is
        /// this step's own identifier and sets where it falls among the other migrations.
        /// </summary>
        public override Version Version => new("8_04_000");

        /// <summary>
        /// Each table goes through create temp, copy, drop and rename. The _v8_04_000 suffix keeps
        /// the temp names from clashing with the temp tables of earlier steps.
        /// </summary>
        protected override string Script => @"
			-- The purpose of this database migration is to remove foreign keys from all tables
            -- Answer References Questiontext
            CREATE TABLE temp_Answer_v8_04_000
                            (
                                AnswerID INTEGER PRIMARY KEY AUTOINCREMENT,
                                Number INTEGER,
                                QuestionID TEXT,
                                TestAnswer TEXT
                            );
            INSERT INTO temp_Answer_v8_04_000 (
                AnswerID, Number, QuestionID, TestAnswer
            )
            SELECT AnswerID, Number, QuestionID, TestAnswer
            FROM Answer;

            DROP TABLE Answer;
            ALTER TABLE temp_Answer_v8_04_000 RENAME TO Answer;

            -- Questiontext references Test 
            CREATE TABLE temp_QuestionText_v8_04_000
                            (
                                Graded TEXT,
                                QuestionID TEXT PRIMARY KEY,
                                TestID TEXT,
                                QuestionType TEXT,
                                QuestionNumber INTEGER,
                                Question TEXT,
                                Correct TEXT
                            );
            INSERT INTO temp_QuestionText_v8_04_000 (Graded, QuestionID, TestID, QuestionType, QuestionNumber, Question, Correct)
            SELECT Graded, QuestionID, TestID, QuestionType, QuestionNumber, Question, Correct
            FROM Questiontext;

            DROP TABLE Questiontext;
            ALTER TABLE temp_QuestionText_v8_04_000 RENAME TO Questiontext;

            -- Test references Course
            CREATE TABLE temp_Test_v8_04_000
                            (
                                TestID TEXT PRIMARY KEY,
                                Type TEXT,
                                Passing TEXT,
                                CourseID TEXT,
                                AnswerTime TEXT,
                                Associations TEXT
                            );
            INSERT INTO temp_Test_v8_04_000 (
                TestID, Type, Passing, CourseID, AnswerTime, Associations
            )
            SELECT TestID, Type, Passing, CourseID, AnswerTime, Associations
            FROM Test;

            DROP TABLE Test;
            ALTER TABLE temp_Test_v8_04_000 RENAME TO Test;

            -- CourseFiles references Course
            CREATE TABLE temp_CourseFiles_v8_04_000
                        (
                            Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                            Name TEXT,
                            Size TEXT,
                            Hash TEXT,
                            UploadDate TEXT,
                            Url TEXT,
                            LaunchFile TEXT,
                            Type TEXT,
                            CourseID TEXT NOT NULL
                        );

            INSERT INTO temp_CourseFiles_v8_04_000 (
                Id, Name, Size, Hash, UploadDate, Url, LaunchFile, Type, CourseID
            )
            SELECT Id, Name, Size, Hash, UploadDate, Url, LaunchFile, Type, CourseID 
            FROM CourseFiles;

            DROP TABLE CourseFiles;
            ALTER TABLE temp_CourseFiles_v8_04_000 RENAME TO CourseFiles;

            -- DownloadedCourses references Course
            CREATE TABLE temp_DownloadedCourses_v8_04_000
			            (
				            Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
				            CourseID TEXT NOT NULL,
				            Name TEXT,
				            IsCompanySpecific INTEGER,
				            Type TEXT,
				            UNIQUE(CourseID)
			            );

            INSERT INTO temp_DownloadedCourses_v8_04_000 (
                Id, CourseID, Name, IsCompanySpecific, Type
            ) 
            SELECT Id, CourseID, Name, IsCompanySpecific, Type 
            FROM DownloadedCourses;

            DROP TABLE DownloadedCourses;
            ALTER TABLE temp_DownloadedCourses_v8_04_000 RENAME TO DownloadedCourses;

            -- Is_In_Playlist references Course and Course_Playlist
			CREATE TABLE temp_Is_In_Playlist_v8_04_000
			(
				Is_In_PlaylistID INTEGER PRIMARY KEY AUTOINCREMENT,
				Course_PlaylistID INTEGER,
				CourseCode TEXT,
				Ordering INTEGER
			);

			INSERT INTO temp_Is_In_Playlist_v8_04_000 (Is_In_PlaylistID,Course_PlaylistID,CourseCode,Ordering) 
            SELECT Is_In_PlaylistID,Course_PlaylistID,CourseCode,Ordering 
            FROM Is_In_Playlist;

			DROP TABLE Is_In_Playlist;
			ALTER TABLE temp_Is_In_Playlist_v8_04_000 RENAME TO Is_In_Playlist;

            -- Course references Parent
            CREATE TABLE temp_Course_v8_04_000
                        (
                            Type TEXT,
                            CourseID TEXT PRIMARY KEY,
                            Name TEXT,
                            Locales TEXT,
                            Duration TEXT, 
                            PassingPercentage TEXT,
                            ReleaseNotes TEXT, 
                            Version TEXT,
                            IsCompanySpecific INTEGER,
                            Category TEXT,
                            ParentID INTEGER,
                            Description TEXT,
                            Competencies TEXT,
                            Enabled INTEGER
                        );

            INSERT INTO temp_Course_v8_04_000 (
                Type, CourseID, Name, Locales, Duration, PassingPercentage, 
                ReleaseNotes, Version, IsCompanySpecific, Category, 
                ParentID, Description, Competencies, Enabled
            )
            SELECT 
                Type, CourseID, Name, Locales, Duration, PassingPercentage, 
                ReleaseNotes, Version, IsCompanySpecific, Category, 
                ParentID, Description, Competencies, Enabled
            FROM Course;

            DROP TABLE Course;
            ALTER TABLE temp_Course_v8_04_000 RENAME TO Course;

            -- LearningPlanRequirements references LearningPlan and Parent
            CREATE TABLE temp_LearningPlanRequirements_v8_04_000
                            (
                                LearningPlanRequirementID INTEGER PRIMARY KEY AUTOINCREMENT,
                                LearningPlanID INTEGER NOT NULL,
                                Type TEXT NOT NULL,
                                Name TEXT NOT NULL,
                                ParentID INTEGER,
                                Priority INTEGER
                            );  
            INSERT INTO temp_LearningPlanRequirements_v8_04_000 (
                LearningPlanRequirementID, LearningPlanID, Type, Name, ParentID, Priority
            )
            SELECT LearningPlanRequirementID, LearningPlanID, Type, Name, ParentID, Priority
            FROM LearningPlanRequirements;

            DROP TABLE LearningPlanRequirements;
            ALTER TABLE temp_LearningPlanRequirements_v8_04_000 RENAME TO LearningPlanRequirements;

            -- TranslatedLearningPlans references LearningPlan
            CREATE TABLE temp_TranslatedLearningPlans_v8_04_000 
                            (
                                Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                LearningPlanID INTEGER NOT NULL,
                                Locale TEXT NOT NULL,
                                Name TEXT NOT NULL
                            );

            INSERT INTO temp_TranslatedLearningPlans_v8_04_000 (
                Id, LearningPlanID, Locale, Name
            )
            SELECT Id, LearningPlanID, Locale, Name
            FROM TranslatedLearningPlans;

            DROP TABLE TranslatedLearningPlans;
            ALTER TABLE temp_TranslatedLearningPlans_v8_04_000 RENAME TO TranslatedLearningPlans;

            -- TranslatedCourseCategories references CourseCategories
            CREATE TABLE temp_TranslatedCourseCategories_v8_04_000
                            (
                                Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                CourseCategoryID INTEGER NOT NULL,
                                Locale TEXT NOT NULL,
                                Name TEXT NOT NULL
                            );

            INSERT INTO temp_TranslatedCourseCategories_v8_04_000 (
                Id, CourseCategoryID, Locale, Name
            )
            SELECT Id, CourseCategoryID, Locale, Name
            FROM TranslatedCourseCategories;

            DROP TABLE TranslatedCourseCategories;
            ALTER TABLE temp_TranslatedCourseCategories_v8_04_000 RENAME TO TranslatedCourseCategories;
                
            -- TranslatedParents references Parent
            CREATE TABLE temp_TranslatedParents_v8_04_000
                            (
                             Id INTEGER PRIMARY KEY AUTOINCREMENT,
                             ParentID  INTEGER NOT NULL,
                             Locale TEXT NOT NULL,
                             Name TEXT NOT NULL
                            );

            INSERT INTO temp_TranslatedParents_v8_04_000 ( 
                Id, ParentID, Locale, Name 
            )
            SELECT Id, ParentID, Locale, Name 
            FROM TranslatedParents;

            DROP TABLE TranslatedParents;
            ALTER TABLE temp_TranslatedParents_v8_04_000 RENAME TO TranslatedParents;

			-- Facilitator table no longer has a foreign key to Student table
			CREATE TABLE temp_Facilitator_v8_04_000
			            (
				            StudentID TEXT PRIMARY KEY,
				            StudentNumber TEXT
			            );

			INSERT INTO temp_Facilitator_v8_04_000 (
                StudentID, StudentNumber
            ) 
            SELECT StudentID, StudentNumber 
            FROM Facilitator;

			DROP TABLE Facilitator;
			ALTER TABLE temp_Facilitator_v8_04_000 RENAME TO Facilitator;

			-- Is_In_Group references Student and GroupID
			CREATE TABLE temp_Is_In_Group_v8_04_000
			            (
				            Is_In_GroupID INTEGER PRIMARY KEY AUTOINCREMENT,
				            User_GroupID INTEGER,
				            StudentNumber TEXT,
				            UserRemote TEXT
			            );

			INSERT INTO temp_Is_In_Group_v8_04_000 (
                Is_In_GroupID, User_GroupID, StudentNumber, UserRemote
            ) 
            SELECT Is_In_GroupID,User_GroupID,StudentNumber, UserRemote 
            FROM Is_In_Group;

			DROP TABLE Is_In_Group;
			ALTER TABLE temp_Is_In_Group_v8_04_000 RENAME TO Is_In_Group;
        ";

        /// <summary>
        /// Unlike v8_01_005, this step does not check the PII feature flag. It always decrypts and
        /// then encrypts Student and Is_In_Group values.
        /// </summary>
        public override void RunUpdate(IDbTransaction transaction)
        {
            // Begin basic migration.
            transaction.Connection.Execute(Script, null, transaction);

            // PII Encrypt the EXISTING DATA
            string sql = "SELECT StudentID, StudentNumber, FirstName, LastName FROM Student";

            // The whole result is read before any update runs, so the rows being updated are never
            // re-read mid-loop.
            var students = transaction.Connection.Query<StudentRecordSet>(sql, transaction: transaction);
            // Decrypting and then encrypting with the current service rewrites each value under
            // that service's present encryption.
            var crypto = new DataEncryptionService();

            //Now, update each row.
            foreach (var student in students)
            {
                // Update Student table
                string updateStudentTableSql = @"UPDATE Student
                      SET StudentNumber = @NewStudentNumber,
                          FirstName     = @FirstName,
                          LastName      = @LastName
                      WHERE StudentID = @StudentID";

                // StudentID is the match key. If encryption is not deterministic, the
                // rewritten value will differ from the old one.
                var studentTableParameters = new {
                    StudentID = student.StudentID,
                    NewStudentNumber = student.StudentNumber == null ? null : crypto.EncryptString(crypto.DecryptString(student.StudentNumber)),
                    FirstName = crypto.EncryptString(crypto.DecryptString(student.FirstName)),
                    LastName = crypto.EncryptString(crypto.DecryptString(student.LastName))
                };
                // Matching on StudentID updates only this student's row.
                transaction.Connection.Execute(updateStudentTableSql, studentTableParameters, transaction);
            }

            // Now, update the Group with the StudentNumber.
            var group_sql = "SELECT Is_In_GroupID, StudentNumber FROM Is_In_Group";

            // Is_In_Group.StudentNumber is kept encrypted in the same way, so it still lines up
            // with Student.StudentNumber.
            var groups = transaction.Connection.Query<GroupRecordSet>(group_sql, transaction: transaction);

            // Rows are updated by Is_In_GroupID, so duplicate learner numbers are each handled
            // separately.
            foreach (var group in groups)
            {
                // Update Is_In_Group table
                string updateGroupTableSql = @"UPDATE Is_In_Group
                      SET StudentNumber = @StudentNumber
                      WHERE Is_In_GroupID = @Is_In_GroupID";

                // Dapper binds parameters by name, so these anonymous-type property names must
                // match the @Is_In_GroupID and @StudentNumber placeholders in updateGroupTableSql
                // exactly. Only a null StudentNumber skips the crypto round trip and is written
                // back as null. Any other value, an empty string included, goes to DecryptString
                // and then to EncryptString. For example, a row with Is_In_GroupID 7 and a stored
                // ciphertext is decrypted to plain text, encrypted again, and written back to row
                // 7 only. The same crypto instance is used here as for the Student rows. Both
                // loops therefore rewrite values the same way, and group numbers stay in the form
                // the Student table uses.
                var studentTableParameters = new
                {
                    Is_In_GroupID = group.Is_In_GroupID,
                    StudentNumber = group.StudentNumber == null ? null : crypto.EncryptString(crypto.DecryptString(group.StudentNumber))
                };
                // This runs inside the migration transaction, like the Student updates.
                transaction.Connection.Execute(updateGroupTableSql, studentTableParameters, transaction);
            }
        }

        /// <summary>
        /// Holds one Student row as read by the SELECT in RunUpdate. Dapper fills these properties
        /// by matching them, by name, to the StudentID, StudentNumber, FirstName and LastName
        /// columns. The class is private and exists only to carry the values between the query and
        /// the per-row update.
        /// </summary>
        private class StudentRecordSet
        {
            public long StudentID { get; set; }
            public string StudentNumber { get; set; }
            /// <summary>
            /// Unlike StudentNumber, this value has no null branch in RunUpdate. It always goes
            /// straight through DecryptString and then EncryptString, so what happens on a null
            /// depends entirely on DataEncryptionService.
            /// </summary>
            public string FirstName { get; set; }
            /// <summary>
            /// Handled exactly like FirstName: decrypted and then encrypted with the shared
            /// service, with no null check, before it is written back under the same StudentID.
            /// </summary>
            public string LastName { get; set; }
        }

        /// <summary>
        /// Dapper maps Is_In_GroupID and StudentNumber onto these properties by name.
        /// </summary>
        private class GroupRecordSet
        {
            /// <summary>
            /// The update's match key. In the rebuilt Is_In_Group table it is INTEGER PRIMARY KEY
            /// AUTOINCREMENT, so each value names exactly one row, even when several rows share the
            /// same learner number.
            /// </summary>
            public long Is_In_GroupID { get; set; }
            /// <summary>
            /// The stored, encrypted learner number for a group membership, and it may be null.
            /// After the rebuild this column is the only learner link left in Is_In_Group.
            /// RunUpdate re-encrypts it so that it stays in the same form as Student.StudentNumber.
            /// </summary>
            public string StudentNumber { get; set; }
        }
    }
}

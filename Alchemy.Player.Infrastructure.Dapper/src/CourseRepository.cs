/*
 * Reads and writes course data in a local SQLite database through Dapper, covering courses, their
 * files, tests with questions and answers, categories with translations, and a DownloadedCourses
 * table. Each method gets a fresh connection from the injected provider and disposes it before
 * returning. Multi-table reads use a literal MappingSplitter column so Dapper knows where one
 * entity's columns stop and the next begin. Bulk writes open the connection, run all inserts in
 * one transaction, roll back, log and rethrow on failure, and commit otherwise.
 * GetFilteredCoursesFromDb merges test and non-test courses and then renames their types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using Dapper;
using Microsoft.Data.Sqlite;
using Prism.Ioc;

namespace Alchemy.Player.Infrastructure.Dapper
{
    /// <summary>
    /// Implements ICourseRepository; the connection provider and the container are injected, and
    /// the logger comes from the container.
    /// </summary>
    public class CourseRepository : ICourseRepository
    {
        private readonly IDatabaseConnectionProvider _databaseConnectionProvider;
        private readonly ICustomLogger _customLogger;
        private readonly IContainerProvider _containerProvider;

        /// <summary>
        /// The logger is resolved from the container right here, so ICustomLogger must already be
        /// registered when this repository is built.
        /// </summary>
        public CourseRepository(IDatabaseConnectionProvider databaseConnectionProvider, IContainerProvider containerProvider)
        {
            _databaseConnectionProvider = databaseConnectionProvider;
            _containerProvider = containerProvider;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

        /// <summary>
        /// Returns one Course per CourseFiles row, so a course with no file row is left out by the
        /// inner join.
        /// </summary>
        public IEnumerable<Course> GetAllNonTestCourses()
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                // Both tables have columns called Name, Type and CourseID, so the constant
                // MappingSplitter column marks where Dapper stops filling Course and starts
                // filling CourseFile.
                var courses = dbConnection.Query<Course, CourseFile, Course>(
                    @"SELECT C.Type, C.CourseID, C.Name, C.Locales, C.Duration, 
                            C.PassingPercentage, C.ReleaseNotes, C.Version, C.IsCompanySpecific, C.Category, 
                            C.ParentID, C.Description, C.Competencies, C.Enabled, 'MappingSplitter' AS MappingSplitter, 
                            CF.Name, CF.Size, CF.Hash, CF.UploadDate, CF.Url, CF.LaunchFile, CF.Type, CF.CourseID
                            FROM Course AS C INNER JOIN CourseFiles AS CF ON C.CourseID = CF.CourseID",
                    (course, courseFiles) =>
                    {
                        // Each row gives a new Course instance, so a course with two file rows
                        // comes back as two Course objects, each holding one file.
                        course.CourseFiles = courseFiles;

                        return course;
                    },
                    splitOn: "MappingSplitter").ToList();

                return courses;
            }
        }

        /// <summary>
        /// Selects courses of type 'scb' with a non-empty name that also have at least one
        /// CourseFiles row.
        /// </summary>
        public IEnumerable<Course> GetAllDownloadedPlaybookCourses()
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                // With select * there is no MappingSplitter column, so the split happens at the
                // first column named Id after the start of the row.
                var courses = dbConnection.Query<Course, CourseFile, Course>(
                    "select * from Course as c INNER JOIN CourseFiles as f on c.CourseID = f.CourseID where c.Type = 'scb' and c.Name <> '';",
                    (course, courseFiles) =>
                    {
                        course.CourseFiles = courseFiles;

                        return course;
                    },
                    splitOn: "Id").ToList();

                return courses;
            }
        }

        /// <summary>
        /// Each joined row gives its own Course with a set of one Test; a course with three tests
        /// appears three times in the result, and a course with no test does not appear.
        /// </summary>
        public IEnumerable<Course> GetAllTestCourses()
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                var courses = dbConnection.Query<Course, Test, Course>(
                    @"SELECT C.Type, C.CourseID, C.Name, C.Locales, C.Duration, 
                            C.PassingPercentage, C.ReleaseNotes, C.Version, C.IsCompanySpecific, C.Category, 
                            C.ParentID, C.Description, C.Competencies, C.Enabled, 'MappingSplitter' AS MappingSplitter, T.TestID, T.Type, 
                            T.Passing, T.CourseID, T.AnswerTime, T.Associations
                            FROM Course AS C 
                            INNER JOIN Test AS T ON C.CourseID = T.CourseID",
                    (course, test) =>
                    {
                        course.Tests = new HashSet<Test>() { test };

                        return course;
                    },
                    splitOn: "MappingSplitter").ToList();

                return courses;
            }
        }

        /// <summary>
        /// Loads one course with its full tree of tests, questions and answers, and returns null
        /// when the four inner joins give no row for the id.
        /// </summary>
        public Course GetTestCoursePlusQuestionAndAnswer(string courseId)
        {
            using var dbConnection = _databaseConnectionProvider.GetDbConnection();

            // These lookups hold the first instance seen for each key, so repeated columns across
            // rows collapse onto a single object per course, test, question and answer.
            var courseLookup = new Dictionary<string, Course>();
            var testLookup = new Dictionary<string, Test>();
            var questionLookup = new Dictionary<string, Questiontext>();
            var answerLookup = new Dictionary<long, Answer>();

            // Three MappingSplitter columns cut each row into four parts, in the same order as the
            // type arguments: Course, Test, Questiontext, Answer.
            var courses = dbConnection.Query<Course, Test, Questiontext, Answer, Course>(
                @"SELECT C.Type, C.CourseID, C.Name, C.Locales, C.Duration, 
                            C.PassingPercentage, C.ReleaseNotes, C.Version, C.IsCompanySpecific, C.Category, 
                            C.ParentID, C.Description, C.Competencies, C.Enabled, 'MappingSplitter' AS MappingSplitter, 
                            T.TestID, T.Type, T.Passing, T.CourseID, T.AnswerTime, T.Associations, 'MappingSplitter' AS MappingSplitter, 
                            Q.Graded, Q.QuestionID, Q.TestID, Q.QuestionType, Q.QuestionNumber, Q.Question, Q.Correct, 'MappingSplitter' AS MappingSplitter,
                            A.AnswerID, A.Number, A.QuestionID, A.TestAnswer
                            FROM Course AS C 
                            INNER JOIN Test AS T ON C.CourseID = T.CourseID
                            INNER JOIN Questiontext AS Q ON T.TestID = Q.TestID
                            INNER JOIN Answer AS A ON Q.QuestionID = A.QuestionID
                            where C.CourseID = @CourseID",
                (course, test, questionText, answer) =>
                {
                    // Every row carries one answer, so a course with 2 tests of 3 questions with 4
                    // answers each gives 24 rows; the first row creates the course and later rows
                    // reuse it.
                    if (!courseLookup.TryGetValue(course.CourseID, out var courseToMap))
                    {
                        courseLookup.Add(course.CourseID, courseToMap = course);
                        courseToMap.Tests = new HashSet<Test>();
                    }

                    // A test is linked to the course only when first seen, which keeps Tests free
                    // of repeats across the rows of that test.
                    if (!testLookup.TryGetValue(test.TestID, out var testToMap))
                    {
                        testLookup.Add(test.TestID, testToMap = test);
                        testToMap.Questiontexts = new HashSet<Questiontext>();
                        courseToMap.Tests.Add(testToMap);
                    }

                    // Questions are keyed by QuestionID alone, so the same id met under a second
                    // test would stay linked to the first test only.
                    if (!questionLookup.TryGetValue(questionText.QuestionID, out var questionTextToMap))
                    {
                        questionLookup.Add(questionText.QuestionID, questionTextToMap = questionText);
                        questionTextToMap.Answers = new HashSet<Answer>();
                        testToMap.Questiontexts.Add(questionTextToMap);
                    }

                    if (!answerLookup.TryGetValue(answer.AnswerID, out var answerToMap))
                    {
                        answerLookup.Add(answer.AnswerID, answerToMap = answer);
                        questionTextToMap.Answers.Add(answerToMap);
                    }

                    // The callback returns the shared course for every row; FirstOrDefault then
                    // takes it, and the other rows only served to fill its collections.
                    return courseToMap;
                },
                new { CourseID = courseId },
                splitOn: "MappingSplitter").FirstOrDefault();

            return courses;
        }

        /// <summary>
        /// Reads only the Course row with no joins, so Tests and CourseFiles are not filled by this
        /// query; null is returned when the id is unknown.
        /// </summary>
        public Course GetTestCourse(string courseId)
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                return dbConnection.Query<Course>(
                    "select * from Course where Course.CourseID = @CourseID limit 1;", new { CourseID = courseId }
                ).FirstOrDefault();
            }
        }

        /// <summary>
        /// Because of the inner join, a course with no CourseFiles row gives null here even if the
        /// Course row exists; limit 1 keeps only the first file.
        /// </summary>
        public Course GetCourse(string courseId)
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                return dbConnection.Query<Course, CourseFile, Course>(
                    @"SELECT C.Type, C.CourseID, C.Name, C.Locales, C.Duration, 
                            C.PassingPercentage, C.ReleaseNotes, C.Version, C.IsCompanySpecific, C.Category, 
                            C.ParentID, C.Description, C.Competencies, C.Enabled, 'MappingSplitter' AS MappingSplitter, CF.Name, CF.Size, 
                            CF.Hash, CF.UploadDate, CF.Url, CF.LaunchFile, CF.Type, CF.CourseID
                            FROM Course AS C INNER JOIN CourseFiles AS CF ON C.CourseID = CF.CourseID where C.CourseID = @CourseID limit 1;",
                    (course, courseFiles) =>
                    {
                        course.CourseFiles = courseFiles;

                        return course;
                    },
                    new { @CourseID = courseId },
                    splitOn: "MappingSplitter").FirstOrDefault();
            }
        }

        public Course GetCourseIdStartsWith(string startWith)
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                // QueryFirstOrDefault returns null when no row matches. The prefix
                // is passed to LIKE, so any % or _ inside it also acts as a wildcard.
                return dbConnection.QueryFirstOrDefault<Course>(
                    "select * from Course where CourseID like @value limit 1;", new { value = startWith + "%" });
            }
        }

        /// <summary>
        /// Dapper buffers results by default, so the ids are read in full before the connection is
        /// disposed.
        /// </summary>
        public IEnumerable<string> GetAllCourseIds()
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                return dbConnection.Query<string>(
                    "select CourseID from Course");
            }
        }

        /// <summary>
        /// Returns every match rather than the first; the sequence is empty when no id starts with
        /// the prefix.
        /// </summary>
        public IEnumerable<Course> GetAllCoursesIdStartsWith(string startWith)
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                return dbConnection.Query<Course>(
                    "select * from Course where CourseID like @value;", new { value = startWith + "%" });
            }
        }

        /// <summary>
        /// Falls back to the untranslated name when no translation row matches or its name is null
        /// or empty.
        /// </summary>
        public string GetTranslatedCategoryByName(string locale, string categoryName)
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                var translatedCategory = dbConnection.ExecuteScalar<string>(
                    "select t.Name from CourseCategories as c join TranslatedCourseCategories as t on c.Id = t.CourseCategoryId where c.Name = @CategoryName and t.Locale = @Locale limit 1", new { CategoryName = categoryName, Locale = locale }
                );

                return string.IsNullOrEmpty(translatedCategory) ? categoryName : translatedCategory;
            }
        }

        /// <summary>
        /// Tries three lookups in order and returns the first name found, or null if all fail.
        /// </summary>
        public string GetCourseName(string courseId, string courseLocale = "", string alternateCourseLocale = "")
        {
            // With locale "fr" and alternate "en", id "C1" is tried as "C1-fr", then "C1-en", then
            // any id starting with "C1"; with no locale the first try is "C1" itself.
            var courseToMap = courseId;
            // An empty alternate locale still appends the dash, giving "C1-" for the second try.
            var alternateCourseToMap = courseId + "-" + alternateCourseLocale;
            if (!String.IsNullOrWhiteSpace(courseLocale))
                courseToMap += "-" + courseLocale;

            // Each GetCourse call opens its own connection and needs a matching CourseFiles row,
            // so a course without files reaches the prefix lookup.
            return GetCourse(courseToMap)?.Name
                   ?? GetCourse(alternateCourseToMap)?.Name
                   ?? GetCourseIdStartsWith(courseId)?.Name;
        }

        /// <summary>
        /// Maps the course's first file row to a label: no row, or a row with null Type, gives
        /// "Attendance", Type "url" in any case gives "Online", any other type gives an empty
        /// string.
        /// </summary>
        public string GetPathOfTheCourse(string courseId)
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                var courseFile = dbConnection.QueryFirstOrDefault<CourseFile>(
                    "select * from CourseFiles where CourseID = @CourseID", new { CourseID = courseId });

                if (courseFile?.Type == null) return "Attendance";

                if (courseFile.Type.Equals("url", StringComparison.InvariantCultureIgnoreCase))
                    return "Online";

                return string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string when GetCourse finds nothing, which also covers a course lacking
        /// a CourseFiles row.
        /// </summary>
        public string GetTranslatedParentName(string locale, string courseId)
        {
            var course = GetCourse(courseId);

            if (course == null) return string.Empty;

            // Company-specific courses (flag 1) skip the parent lookup and use their own name.
            if (course.IsCompanySpecific == 1)
                return course.Name;

            // A null ParentID becomes 0, and the lookup then relies on whether a Parent row with
            // id 0 exists.
            var ParentId = course.ParentID.GetValueOrDefault();

            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                var parent = dbConnection.QueryFirstOrDefault<Parent>(
                    "select * from Parent where ParentID = @ParentID;", new { ParentID = ParentId });

                // With no parent row no translation is sought and the course name is returned.
                if (parent == null)
                    return course.Name;

                // A parent row with a null name falls back to the course name before the
                // translation is checked.
                var parentName = parent.ParentName ?? course.Name;

                var translatedParent = dbConnection.QueryFirstOrDefault<TranslatedParents>(
                    "select * from TranslatedParents where ParentID = @ParentID and Locale = @Locale;", new { ParentID = ParentId, Locale = locale });

                // The translation row is chosen by ParentID and locale. Either way
                // the order of preference is translated name, then parent name, then course name.
                return translatedParent?.Name ?? parentName;
            }
        }

        /// <summary>
        /// Returns the first CourseFiles row for the id, or null when there is none.
        /// </summary>
        public CourseFile GetCourseFile(string courseId)
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                return dbConnection.QueryFirstOrDefault<CourseFile>(
                    "select * from CourseFiles where CourseID = @CourseID", new { CourseID = courseId });
            }
        }

        /// <summary>
        /// Test courses are read first and non-test courses after; Union keeps that order and drops
        /// items equal under Course's equality before the types are rewritten.
        /// </summary>
        public List<Course> GetFilteredCoursesFromDb()
        {
            var testCourses = GetAllTestCourses();
            var playbooks = GetAllNonTestCourses();

            var rawCourses = testCourses.Union(playbooks);

            return FilterCourses(rawCourses);
        }

        private static string GetCourseDuration(string duration)
        {
            if (duration.EndsWith(":0") || duration.EndsWith(":00")) return duration;

            return string.IsNullOrEmpty(duration) ? "00:00" : duration + ":00";
        }

        /// <summary>
        /// Rewrites Type and sometimes CourseID in place on each course, so the caller's objects
        /// are changed as well as listed.
        /// </summary>
        private List<Course> FilterCourses(IEnumerable<Course> rawCourses)
        {
            var courses = new List<Course>();
            foreach (var rawCourse in rawCourses)
            {
                // The type test is case-insensitive and throws if Type is null; a non-company
                // "alchemy" course becomes BUILTIN.
                if (rawCourse.Type.Equals("alchemy", StringComparison.InvariantCultureIgnoreCase) && rawCourse.IsCompanySpecific == 0)
                {
                    // Non-company alchemy courses without a Version are dropped from the result,
                    // the only case in which a course is skipped.
                    if (rawCourse.Version == null) continue;

                    // Cuts the last six characters off the id, so "COURSE123456" becomes "COURSE";
                    // an id shorter than six characters makes Remove throw.
                    rawCourse.CourseID = rawCourse.CourseID.Remove(rawCourse.CourseID.Length - 6);

                    rawCourse.Type = "BUILTIN";
                }
                else if ((rawCourse.Type.Equals("alchemy", StringComparison.InvariantCultureIgnoreCase) || rawCourse.Type.Equals("player", StringComparison.InvariantCultureIgnoreCase)) && rawCourse.IsCompanySpecific == 1)
                {
                    rawCourse.Type = "COMPANY";
                }
                else
                {
                    // ToUpper uses the current culture, so "scb" becomes "SCB" under common
                    // cultures.
                    rawCourse.Type = rawCourse.Type.ToUpper();
                }

                courses.Add(rawCourse);
            }
            return courses;
        }

        private IEnumerable<string> GetAllCategoriesNameFromCourses()
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                return dbConnection.Query<string>("select DISTINCT c.Category from Course as c");
            }
        }

        /// <summary>
        /// Errors are logged and not rethrown, so callers cannot tell from this method whether the
        /// tables were emptied.
        /// </summary>
        public void DeleteAllCategoriesIncludingTranslations()
        {
            try
            {
                using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
                {
                    // Translations refer to categories through CourseCategoryId, so they are
                    // deleted first in the same batch.
                    dbConnection.Execute(@"
                        delete from TranslatedCourseCategories;
                        delete from CourseCategories;
                    ");
                }
            }
            catch (Exception e)
            {
                _customLogger.Log(e.Message, Category.Exception, Priority.High, this.GetType());
            }
        }

        /// <summary>
        /// Inserts all categories and their translations in one transaction, inserting each
        /// category before its own translations.
        /// </summary>
        public void AddCategoriesIncludingTranslations(IEnumerable<CourseCategory> categories)
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                // BeginTransaction needs an open connection, so the connection is opened
                // explicitly before it.
                dbConnection.Open();
                using (var transaction = dbConnection.BeginTransaction())
                {
                    try
                    {
                        // The save helpers log and swallow their own insert errors, so this catch
                        // sees only errors raised outside them, such as a null
                        // TranslatedCourseCategories.
                        foreach (var category in categories)
                        {
                            SaveCategoryUsingTransaction(category, dbConnection, transaction);

                            foreach (var transCategory in category.TranslatedCourseCategories)
                                SaveTranslatedCourseCategoryUsingTransaction(transCategory, dbConnection, transaction);
                        }
                    }
                    catch (Exception e)
                    {
                        _customLogger.Log(e.Message, Category.Exception, Priority.High, this.GetType());
                        // Rollback runs before the rethrow so no part of the batch is committed;
                        // the exception then goes to the caller unchanged.
                        transaction.Rollback();
                        _customLogger.Log("Transection Rollback", Category.Exception, Priority.High);
                        throw;
                    }

                    // Commit is reached only when the loop ends without an exception escaping it.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Same shape as GetAllDownloadedPlaybookCourses but selects type 'creator' rows with
        /// non-empty names, splitting at the first Id column.
        /// </summary>
        public IEnumerable<Course> GetCreatorCoursesWithNameNotEmpty()
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                var courses = dbConnection.Query<Course, CourseFile, Course>(
                    "select * from Course as c INNER JOIN CourseFiles as f on c.CourseID = f.CourseID where c.Type = 'creator' and c.Name <> '';",
                    (course, courseFiles) =>
                    {
                        course.CourseFiles = courseFiles;

                        return course;
                    },
                    splitOn: "Id").ToList();

                return courses;
            }
        }

        /// <summary>
        /// The update matches on CourseID only, so every CourseFiles row of that course gets the
        /// same launch file.
        /// </summary>
        public void SetLaunchFileToFirstCourseFile(string launchFile, string courseId)
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                dbConnection.Execute(@"update CourseFiles set LaunchFile = @LaunchFile where CourseID = @CourseID;", 
                    new { LaunchFile = launchFile, CourseID = courseId });
            }
        }

        /// <summary>
        /// Removes every Course row without touching CourseFiles, which is cleared separately by
        /// DeleteAllCourseFiles.
        /// </summary>
        public void DeleteAllCourses()
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                dbConnection.Execute(@"delete from Course;");
            }
        }

        public void DeleteAllCourseFiles()
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                dbConnection.Execute(@"delete from CourseFiles;");
            }
        }

        /// <summary>
        /// Writes each course followed by its single CourseFiles object, all inside one transaction
        /// that is committed at the end.
        /// </summary>
        public void AddCoursesIncludeFiles(IEnumerable<Course> courses)
        { 
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                dbConnection.Open();
                using (var transaction = dbConnection.BeginTransaction())
                {
                    try
                    {
                        foreach (var course in courses)
                        {
                            // Course and file inserts share the open connection and transaction,
                            // so they become visible together on commit.
                            SaveCourseUsingTransaction(course, dbConnection, transaction);
                            SaveCourseFileUsingTransaction(course.CourseFiles, dbConnection, transaction);
                        }
                    }
                    catch (Exception e)
                    {
                        _customLogger.Log(e.Message, Category.Exception, Priority.High, this.GetType());
                        transaction.Rollback();
                        _customLogger.Log("Transection Rollback", Category.Exception, Priority.High);
                        throw;
                    }

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// A failed insert is logged and not rethrown, so the loop in AddCoursesIncludeFiles goes
        /// on with the next course and the transaction still commits.
        /// </summary>
        private void SaveCourseUsingTransaction(Course course, IDbConnection connection, IDbTransaction transaction)
        {
            try
            {
                // The fourteen parameters are bound by name from the anonymous object below, so
                // its property names must match the @ names here.
                string sqlCommand = @"
              insert into Course (CourseID, Type, Name, Locales, Duration, PassingPercentage, ReleaseNotes, Version, IsCompanySpecific, Category, ParentID, Description, Competencies, Enabled) 
              values(@CourseID, @Type, @Name, @Locales, @Duration, @PassingPercentage, @ReleaseNotes, @Version, @IsCompanySpecific, @Category, @ParentID, @Description, @Competencies, @Enabled);";

                connection.Execute(sqlCommand, new
                {
                    course.CourseID,
                    course.Type,
                    course.Name,
                    course.Locales,
                    course.Duration,
                    course.PassingPercentage,
                    course.ReleaseNotes,
                    course.Version,
                    course.IsCompanySpecific,
                    course.Category,
                    course.ParentID,
                    course.Description,
                    course.Competencies,
                    course.Enabled
                }, transaction);
            }
            catch (Exception e)
            {
                _customLogger.Log(e.Message, Category.Exception, Priority.High, this.GetType());
            }
        }

        /// <summary>
        /// A null courseFile raises inside the try and is logged like any insert error.
        /// </summary>
        private void SaveCourseFileUsingTransaction(CourseFile courseFile, IDbConnection connection, IDbTransaction transaction)
        {
            try
            {
                // Files without a CourseID are skipped quietly, so a course can be stored with no
                // file row.
                if (string.IsNullOrEmpty(courseFile.CourseID)) return;

                string sqlCommand = @"
              insert into CourseFiles (Name, Size, Hash, UploadDate, Url, LaunchFile, Type, CourseID) 
              values(@Name, @Size, @Hash, @UploadDate, @Url, @LaunchFile, @Type, @CourseID);";

                connection.Execute(sqlCommand, new
                {
                    courseFile.Name,
                    courseFile.Size,
                    courseFile.Hash,
                    courseFile.UploadDate,
                    courseFile.Url,
                    courseFile.LaunchFile,
                    courseFile.Type,
                    courseFile.CourseID
                }, transaction);

            }
            catch (Exception e)
            {
                _customLogger.Log(e.Message, Category.Exception, Priority.High, this.GetType());
            }
        }

        /// <summary>
        /// Like the other save helpers, insert errors are logged here and do not reach the caller's
        /// transaction handling.
        /// </summary>
        private void SaveCategoryUsingTransaction(CourseCategory category, IDbConnection connection, IDbTransaction transaction)
        {
            try
            {
                // Order is an SQL keyword, so the column name is quoted with backticks, which
                // SQLite accepts as identifier quotes.
                string sqlCommand = @"insert into CourseCategories (Id, Name, `Order`) values(@Id, @Name, @Order);";

                connection.Execute(sqlCommand, new { category.Id, category.Name, category.Order }, transaction);
            }
            catch (Exception e)
            {
                _customLogger.Log(e.Message, Category.Exception, Priority.High, this.GetType());
            }
        }

        /// <summary>
        /// Inserts one translation row using the CourseCategoryId set on the translation itself,
        /// not the Id of the category being looped over.
        /// </summary>
        private void SaveTranslatedCourseCategoryUsingTransaction(TranslatedCourseCategory translatedCourseCategory, IDbConnection connection, IDbTransaction transaction)
        {
            try
            {
                string sqlCommand = @"insert into TranslatedCourseCategories (CourseCategoryId, Locale, Name) values(@CourseCategoryId, @Locale, @Name);";

                connection.Execute(sqlCommand, new { translatedCourseCategory.CourseCategoryId, translatedCourseCategory.Locale, translatedCourseCategory.Name }, transaction);
            }
            catch (Exception e)
            {
                _customLogger.Log(e.Message, Category.Exception, Priority.High, this.GetType());
            }
        }

        /// <summary>
        /// Records the given courses in DownloadedCourses within one transaction, skipping any
        /// course whose CourseID is null or empty.
        /// </summary>
        public void HandleExistingCourses(List<Course> downloadedCourses)
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                dbConnection.Open();
                using (var transaction = dbConnection.BeginTransaction())
                {
                    try
                    {
                        foreach (var course in downloadedCourses)
                        {
                            if (!string.IsNullOrEmpty(course.CourseID))
                            {
                                // INSERT OR IGNORE leaves an existing conflicting row as it is, so
                                // known courses keep their stored name and type.
                                var sqlCommand = @"
                                    INSERT OR IGNORE INTO DownloadedCourses(CourseID, Name, IsCompanySpecific, Type)
                                    Values(@CourseID, @Name, @IsCompanySpecific, @Type);";

                                // The stored Name comes from CourseFiles.Name, so a course with a
                                // null CourseFiles makes this throw, which rolls back the whole
                                // batch.
                                dbConnection.Execute(sqlCommand, new { CourseID = course.CourseID, Name = course.CourseFiles.Name, IsCompanySpecific = course.IsCompanySpecific, Type = course.Type }, transaction);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _customLogger.Log(e.Message, Category.Exception, Priority.High, this.GetType());
                        transaction.Rollback();
                        _customLogger.Log("Transaction Rollback", Category.Exception, Priority.High);
                        throw;
                    }

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Records one course in DownloadedCourses, with the transaction covering just this one
        /// statement.
        /// </summary>
        public void HandleNewCourseDownloaded(string courseId, string name, int isCompanySpecific, string type)
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                dbConnection.Open();
                using (var transaction = dbConnection.BeginTransaction())
                {
                    try
                    {
                        // INSERT OR REPLACE deletes a row that conflicts on a uniqueness
                        // constraint and inserts the new values in its place, so fresh values
                        // overwrite stale ones.
                        var sqlCommand = @"
                                    INSERT OR REPLACE INTO DownloadedCourses(CourseID, Name, IsCompanySpecific, Type)
                                    Values(@courseId, @name, @isCompanySpecific, @type);";

                        // The anonymous object's property names match the lower-case @ parameters,
                        // which Dapper binds by name.
                        dbConnection.Execute(sqlCommand, new { courseId, name, isCompanySpecific, type }, transaction);
                    }
                    catch (Exception e)
                    {
                        _customLogger.Log(e.Message, Category.Exception, Priority.High, this.GetType());
                        transaction.Rollback();
                        _customLogger.Log("Transaction Rollback", Category.Exception, Priority.High);
                        throw;
                    }

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Rebuilds Course objects from DownloadedCourses, filling only CourseID, file name,
        /// company flag and type.
        /// </summary>
        public IEnumerable<Course> GetDownloadedCourses()
        {
            var courses = new List<Course>();
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                try
                {
                    // ToList reads every row before the loop starts building courses.
                    foreach (var course in dbConnection.Query<DownloadedCourses>("SELECT * FROM DownloadedCourses").ToList())
                    {
                        Course course1 = new() { CourseID = course.CourseID };
                        // The stored Name goes back into CourseFiles.Name, the same property
                        // HandleExistingCourses took it from.
                        course1.CourseFiles.Name = course.Name;
                        course1.IsCompanySpecific = course.IsCompanySpecific;
                        course1.Type = course.Type;
                        courses.Add(course1);
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged and not rethrown, so a failure yields the courses built so
                    // far, or an empty list.
                    _customLogger.Log(e.Message, Category.Exception, Priority.High, this.GetType());
                }

                return courses;
            }
        }

        /// <summary>
        /// Deletes the DownloadedCourses row of each given course in one transaction; ids with no
        /// row delete nothing and raise no error.
        /// </summary>
        public void HandleDeletedCourses(List<Course> coursesThatHaveBeenDeleted)
        {
            using (var dbConnection = _databaseConnectionProvider.GetDbConnection())
            {
                dbConnection.Open();
                using (var transaction = dbConnection.BeginTransaction())
                {
                    try
                    {
                        foreach (var course in coursesThatHaveBeenDeleted)
                        {
                            // The same statement text is reused for each course, with only the
                            // CourseID parameter changing.
                            var sqlCommand = @"DELETE FROM DownloadedCourses WHERE CourseID = @CourseID;";

                            dbConnection.Execute(sqlCommand, new { CourseID = course.CourseID }, transaction);
                        }
                    }
                    catch (Exception e)
                    {
                        _customLogger.Log(e.Message, Category.Exception, Priority.High, this.GetType());
                        transaction.Rollback();
                        _customLogger.Log("Transaction Rollback", Category.Exception, Priority.High);
                        throw;
                    }

                    // All deletions are committed together only after every course has been
                    // processed.
                    transaction.Commit();
                }
            }
        }
    }
}

/*
 * Follows a course report from the page to a training record on disk. The JSON that the page sends
 * with its complete event is parsed into a CourseReportModel. CourseTrainingRecord then builds a
 * record from it together with the playlist, config, registry and test repository, and writes it
 * as XML under the registry's data location, in a folder chosen by the end status. The Write
 * helper runs that chain and returns the record's root, tagged with the folder it was found in.
 * The grading rules are also checked on their own, and TRModel lists the records waiting for
 * upload, loads one and archives it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.WebView;
using Alchemy.WebView.Models;
using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using BriraTix.Player.Model;
using BriraTix.Player.Services;
using BriraTix.Tests.Data;
using BriraTix.Tests.Libs;
using BriraTix.TrainingRecord.Model;
using BriraTix.XmlLinq.Model;
using Prism.Events;
using BriraTix.Tests.Core;
using Xunit;

namespace BriraTix.Tests.Player
{
    /// <summary>
    /// The course report the page sends when a course ends, the training record built from it and written where
    /// the upload looks for it, the learners' grades, and the records listed and archived.
    /// </summary>
    public sealed class TrainingRecordTests : IDisposable
    {
        // Two question groups; Ann answered both (the second on her second attempt), Bo only the second.
        private const string Report = @"{""CourseId"":""CO1"",""CourseName"":""Safety"",""CourseVersion"":""1.2"",""CourseDate"":""2024-01-02"",
""CourseAuthor"":""Ed"",""PassingPercentage"":80,
""ReportQuestionGroups"":[
 {""Graded"":true,""QuestionGroupId"":""G1"",""Type"":""multiple"",""ReportQuestions"":[{""QuestionId"":""Q1"",""CorrectAnswerId"":""2"",""Asked"":true,
   ""Points"":[{""Text"":""Why?""}],""Answers"":[{""AnswerId"":1,""ReportText"":""No""},{""AnswerId"":2,""ReportText"":""Yes""}]}]},
 {""Graded"":true,""QuestionGroupId"":""G2"",""Type"":""multiple"",""ReportQuestions"":[{""QuestionId"":""Q2"",""CorrectAnswerId"":""1"",""Asked"":true,
   ""Points"":[{""Text"":""Which?""}],""Answers"":[{""AnswerId"":1,""ReportText"":""Left""},{""AnswerId"":2,""ReportText"":""Right""},{""AnswerId"":3,""ReportText"":""Up""}]}]}],
""Users"":[
 {""FirstName"":""Ann"",""LastName"":""Lee"",""UserId"":""E1"",""RemoteId"":""7"",""Active"":true,""Passed"":true,""UserAnswers"":[
   {""QuestionGroupId"":""G1"",""Questions"":[{""Attempt"":""0"",""QuestionId"":""Q1"",""AnswerId"":""2"",""Correct"":true}]},
   {""QuestionGroupId"":""G2"",""Questions"":[{""Attempt"":""0"",""QuestionId"":""Q2"",""AnswerId"":""13"",""Correct"":false},{""Attempt"":""1"",""QuestionId"":""Q2"",""AnswerId"":""1"",""Correct"":true}]}]},
 {""FirstName"":""Bo"",""LastName"":""Ray"",""UserId"":""E2"",""RemoteId"":""8"",""Active"":true,""Passed"":false,""UserAnswers"":[
   {""QuestionGroupId"":""G2"",""Questions"":[{""Attempt"":""0"",""QuestionId"":""Q2"",""AnswerId"":""2"",""Correct"":false}]}]},
 {""FirstName"":""Cy"",""LastName"":""Ho"",""UserId"":""E3"",""RemoteId"":""9"",""Active"":false,""Passed"":true,""UserAnswers"":[]}]}";

        private readonly PlayerDatabase _db = new PlayerDatabase(new ReversingEncryption()).Created();
        private readonly TempFolder _folder = new();
        private readonly FixedRegistry _registry;
        /// <summary>
        /// PlayMode in the record is expected to equal clicker_type, and Worksite to equal
        /// location, which one test overrides.
        /// </summary>
        private readonly MemoryConfig _config = new()
        {
            Values =
            {
                ["//training_module//clicker_type"] = "6",
                ["//training_module//selfservice_mode"] = "no",
                ["//webservices//location"] = "North",
            }
        };
        private readonly EventAggregator _events = new();
        private readonly XmlLinqIO _xml;

        public TrainingRecordTests()
        {
            // DataLocation lies inside the temp folder, so written records land in the test's own
            // folder and are deleted with it.
            _registry = new FixedRegistry
            {
                DataLocation = _folder.Combine("data"), PlayerVersion = "8.4", ModuleVersion = "2", TemplatesVersion = "3", Version = "8.4"
            };
            // The same XmlLinqIO is handed to the builder and used to read records back, so the
            // test reads the files exactly as they were written.
            _xml = new XmlLinqIO(_db.Logger, new ReversingEncryption());
        }

        public void Dispose()
        {
            _db.Dispose();
            _folder.Dispose();
        }

        /// <summary>
        /// Each call makes a new builder, but all of them share the test's database, events,
        /// registry, config and XML helper.
        /// </summary>
        private CourseTrainingRecord Builder() =>
            new(_db.Logger, _events, _registry, _config, _db.Get<ITestRepository>(), _xml);

        private static CourseReportModel ReadReport() => new CourseReport().DeserializeCourseReport(Report);

        /// <summary>
        /// The day part of each start time is i+1, so every entry's start time differs and a record
        /// shows which entry it took its time from.
        /// </summary>
        private static List<IPlylist> Playlist(params string[] types) => types.Select((t, i) => (IPlylist)new Plylist
        {
            CourseCode = "CO1", CourseType = t, CourseTitle = "Safety", CourseLocale = "en-US", CourseSubtitleLocale = "none",
            CourseStartTime = "2024-05-0" + (i + 1) + " 09:00:00"
        }).ToList();

        private XElement Write(EndOfCourseStatus status, CourseReportModel report, List<IPlylist> playlist, int index, List<bool> passFail = null)
        {
            // Subscribing before the build collects, in order, every PassFailEvent value published
            // while the record is built and written; with no list given, the values are dropped.
            _events.GetEvent<PassFailEvent>().Subscribe(p => passFail?.Add(p));
            var builder = Builder();
            var record = builder.BuildTrainingRecord(report, playlist, index, status, false, true, null, _db.Get<ICourseRepository>(),
                new ObservableCollection<KeyValuePair<string, string>> { new("en-US", "English") }, "clicker");
            builder.CreateXmlAndWriteTrainingRecord(status, builder.CreateTrainingRecordElements(record));
            // Single requires exactly one folder under the data location holding exactly one file,
            // so a stray or second record fails the test. The folder's name is added to the root
            // as an attribute so callers can check where the record went.
            var folder = Directory.GetDirectories(_registry.DataLocation).Single();
            var root = _xml.LoadXml(Directory.GetFiles(folder).Single()).Root;
            root.Add(new XAttribute("folder", Path.GetFileName(folder)));
            return root;
        }

        [Fact]
        public void The_page_report_arrives_with_the_complete_event_and_is_read_whole()
        {
            var view = new EO.WebBrowser.WebView();
            var api = new WebViewApi(new WebViewFacade(view), false, null);
            CourseStateEventArgsModel completed = null;
            api.CourseCompleteEvent += (_, e) => completed = e;

            // The page calls "complete" with its position, the report JSON and a kind; the handler
            // must receive the report text in CourseReportJson.
            view.RaiseJSExtInvoke("complete", "{\"group\":\"G2\",\"slide\":\"S1\"}", Report, "QuestionV1");

            var report = new CourseReport().DeserializeCourseReport(completed.CourseReportJson);
            Assert.Equal(("CO1", "Safety", "1.2", 80), (report.CourseId, report.CourseName, report.CourseVersion, report.PassingPercentage));
            Assert.Equal(new[] { "G1", "G2" }, report.ReportQuestionGroups.Select(g => g.QuestionGroupId));
            // Ann's second group keeps both attempts in order: the wrong 13 before the right 1.
            Assert.Equal(new[] { "13", "1" }, report.Users[0].UserAnswers[1].Questions.Select(q => q.AnswerId));
            Assert.Equal(new bool?[] { true, false, true }, report.Users.Select(u => u.Passed));
            // A null report text must give null, not an exception.
            Assert.Null(new CourseReport().DeserializeCourseReport(null));
        }

        [Theory]
        [InlineData(EndOfCourseStatus.Complete, "QUATETRO_DATA", "9")]
        [InlineData(EndOfCourseStatus.Incomplete, "QUATETRO_INCOMPLETE", "8")] // exited or skipped without an override
        [InlineData(EndOfCourseStatus.IncompleteOverride, "QUATETRO_DATA", "8")] // skipped, partial record kept for upload
        public void A_builtin_course_record_is_written_for_upload_with_each_learner_and_answer(EndOfCourseStatus status, string folder, string annStatus)
        {
            // The ampersand must be escaped when written and come back as plain text when read.
            _config.Values["//webservices//location"] = "North & South";
            var passFail = new List<bool>();

            // Index 0 of a one-entry BUILTIN playlist is the course that just ended.
            var record = Write(status, ReadReport(), Playlist("BUILTIN"), 0, passFail);

            Assert.Equal(folder, (string)record.Attribute("folder"));
            // Element order is part of the format checked: header elements first, then one Student
            // for each learner in the report, inactive ones included.
            Assert.Equal(new[]
            {
                "QuatetroModule", "QuatetroInfo", "Assessments", "Language", "SubtitlesLanguage", "Locale", "DateTimestamp", "Worksite",
                "PlayMode", "StartTime", "EndTime", "Facilitator", "Student", "Student", "Student"
            }, record.Elements().Select(e => e.Name.LocalName));
            var module = record.Element("QuatetroModule");
            Assert.Equal(("1.2", "CO1", "2"), ((string)module.Element("Version"), (string)module.Element("CourseCode"), (string)module.Element("Questions")));
            Assert.Equal(("English", "en-US", "North & South", "6"), ((string)record.Element("Language"), (string)record.Element("Locale"),
                (string)record.Element("Worksite"), (string)record.Element("PlayMode")));
            Assert.Equal("2024-05-01 09:00:00", (string)record.Element("StartTime"));
            var questions = record.Element("Assessments").Descendants("Question").ToList();
            // Each of the two question groups must produce one Question, with the ids "1,0" and
            // "2,0".
            Assert.Equal(new[] { "1,0", "2,0" }, questions.Select(q => (string)q.Attribute("id")));
            Assert.Equal(new[] { "No", "Yes" }, questions[0].Elements("A").Select(a => a.Value));
            var students = record.Elements("Student").ToList();
            // Ann passed, so she gets 9 only when the course is Complete. Bo failed and Cy is
            // inactive, so both stay 8 in every case.
            Assert.Equal(new[] { annStatus, "8", "8" }, students.Select(s => (string)s.Element("CompletionStatus")));
            Assert.Equal(new[] { "E1", "E2", "E3" }, students.Select(s => (string)s.Element("UniqueID")));
            // Bo answered only the second group: his first answer is "0", not his second group's.
            Assert.Equal(new[] { "0", "2" }, students[1].Descendants("Answer").Select(a => a.Value));
            // Ann's G2 answer is her first attempt, 13, not her later correct 1.
            Assert.Equal(new[] { "2", "13" }, students[0].Descendants("Answer").Select(a => a.Value));
            // One PassFail value is published per student, in order; only Ann on a Complete course
            // is true.
            Assert.Equal(new[] { annStatus == "9", false, false }, passFail);
        }

        [Fact]
        public void A_linked_test_record_names_its_test_and_takes_its_course_start_time()
        {
            var test = new Test { TestID = "T1", CourseID = "CO1", Type = "TEST", Passing = "80" };
            _db.Get<ICourseRepository>().AddCoursesIncludeFiles(new[] { new Course { CourseID = "CO1", Type = "COMPANY", CourseFiles = new CourseFile { CourseID = "CO1" } } });
            _db.Get<ITestRepository>().SaveTests(new[] { test });
            var report = ReadReport();

            // Index 2 is the LINKED-TEST, which follows the LINKED course at index 1.
            var record = Write(EndOfCourseStatus.Complete, report, Playlist("BUILTIN", "LINKED", "LINKED-TEST"), 2);

            // The test is dated by the linked course it follows, not by the course before that.
            Assert.Equal("2024-05-02 09:00:00", (string)record.Element("DateTimestamp"));
            Assert.Equal("TEST", (string)record.Element("Assessments").Element("Assessment").Attribute("type"));
            var ann = record.Elements("Student").First();
            // T1 is the test saved for CO1 above; the result must name it.
            Assert.Equal("T1", (string)ann.Descendants("AssessmentResult").Single().Attribute("assessment"));
            // Ann's answers are listed once per attempt: one for G1 and two for G2.
            Assert.Equal(new[] { "G1", "G2", "G2" }, ann.Descendants("Answer").Select(a => (string)a.Attribute("question")));
            Assert.Equal("9", (string)ann.Element("CompletionStatus"));
        }

        [Theory]
        [InlineData("COMPANY", null, true, null, false, "9")] // attendance: present is passed
        [InlineData("COMPANY", null, true, false, false, "9")]
        [InlineData("BUILTIN", null, true, true, false, "9")]
        [InlineData("CREATOR", null, true, false, false, "8")]
        [InlineData("SCB", null, true, true, true, "8")] // skipped with keys: not graded as passed
        [InlineData("LINKED-TEST", "TEST", true, true, false, "9")]
        [InlineData("LINKED-TEST", "TEST", true, false, false, "8")]
        [InlineData("LINKED-EVAL", "EVAL", true, false, false, "9")] // an evaluation is passed by taking it
        [InlineData("BUILTIN", null, false, true, false, "8")] // removed from the course
        public void Learners_are_graded_passed_or_failed(string type, string testType, bool active, bool? passed, bool overwrite, string grade)
        {
            // A test is supplied only for the linked test and evaluation cases; the others pass
            // null.
            var test = testType == null ? null : new Test { TestID = "T1", Type = testType };
            var user = new UserModel { Active = active, Passed = passed };

            // Per the cases on a Complete end: COMPANY counts as passed even when Passed is null
            // or false. CREATOR with Passed false gives 8, and so does SCB with overwrite set.
            // LINKED-EVAL gives 9 even with Passed false. An inactive learner gives 8.
            Assert.Equal(grade, Builder().CalculateUserGradeStatus(user, type, EndOfCourseStatus.Complete, test, overwrite));
            // An Incomplete end must give 8 for every case, whatever the learner's state.
            Assert.Equal("8", Builder().CalculateUserGradeStatus(user, type, EndOfCourseStatus.Incomplete, test, overwrite));
        }

        [Fact]
        public void Training_records_waiting_for_upload_are_listed_read_and_archived()
        {
            // The write location is the QUATETRO_DATA folder into which Write puts a Complete
            // record, and the archive sits beside it.
            var model = new TRModel(_db.Logger, _xml)
            {
                TrWriteLocation = _folder.Combine("data") + "//QUATETRO_DATA",
                TrArchiveLocation = _folder.Combine("data") + "//QUATETRO_ARCHIVE"
            };
            Write(EndOfCourseStatus.Complete, ReadReport(), Playlist("BUILTIN"), 0);
            Directory.CreateDirectory(model.TrArchiveLocation);
            // A text file in the write folder is not a record and must not be listed.
            File.WriteAllText(Path.Combine(model.TrWriteLocation, "notes.txt"), "not a record");

            // Only the XML record is listed; LoadTr must read it back with its course code.
            var record = Assert.Single(model.GetTrainingRecords());
            Assert.Equal("CO1", model.LoadTr(record).Root.Element("QuatetroModule").Element("CourseCode").Value);
            model.MoveTrainingRecordToArchive(record);

            Assert.Empty(model.GetTrainingRecords());
            // The archived file keeps the record's name behind the prefix "ARas", and it is the
            // only file in the archive.
            Assert.Equal("ARas" + record.Name, Path.GetFileName(Assert.Single(Directory.GetFiles(model.TrArchiveLocation))));
            // A write location that does not exist must give an empty list, not an error.
            Assert.Empty(new TRModel(_db.Logger, _xml) { TrWriteLocation = _folder.Combine("none") }.GetTrainingRecords());
        }
    }
}

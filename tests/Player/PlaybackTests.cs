/*
 * Tests the player's playback logic: how far a skip moves through a playlist of course types,
 * which learner a remote press goes to and how its answer code is adjusted, when every question
 * counts as answered, and how a test course read from the database becomes the JSON the course
 * page receives. Each test instance creates its own database with ReversingEncryption and disposes
 * it in Dispose. The page side uses a WebView whose function calls are recorded, so the test can
 * inspect the arguments passed to localController.loadCourse.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.WebView;
using Alchemy.WebView.Models;
using BriraTix.Core.Interface;
using BriraTix.Player.Model;
using BriraTix.Player.Services;
using BriraTix.Tests.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BriraTix.Tests.Player
{
    /// <summary>
    /// Skipping through the playlist, the remotes' presses given to learners, the all-answered check, and a test
    /// course from the database handed to the course player page.
    /// </summary>
    public sealed class PlaybackTests : IDisposable
    {
        private readonly PlayerDatabase _db = new PlayerDatabase(new ReversingEncryption()).Created();
        private readonly CoursePlayback _playback = new();

        public void Dispose() => _db.Dispose();

        /// <summary>
        /// A null file is replaced by an empty CourseFile carrying the course id, so every course
        /// built here has a files record.
        /// </summary>
        private static Course WithFile(string id, string type, CourseFile file) =>
            new() { CourseID = id, Type = type, Name = id + " name", CourseFiles = file ?? new CourseFile { CourseID = id } };

        [Theory]
        [InlineData(0, 2)] // a course's test and evaluation are passed over with it
        [InlineData(3, 1)] // a linked course that follows is not
        [InlineData(5, 0)]
        public void Skipping_a_course_passes_over_its_own_linked_test_and_evaluation_only(int index, int skipped)
        {
            // Trace: from index 0 (COMPANY), LINKED-TEST and LINKED-EVAL follow, so 2 are skipped.
            // From index 3 (LINKED), only the next LINKED-TEST counts, giving 1. From index 5,
            // nothing follows, giving 0.
            var list = new[] { "COMPANY", "LINKED-TEST", "LINKED-EVAL", "LINKED", "LINKED-TEST", "BUILTIN" }
                .Select(t => (IPlylist)new Plylist { CourseType = t }).ToList();

            Assert.Equal(skipped, _playback.GetLinkCourseCount(list, index));
            // With TransitionToNext, skipping ahead passes over the same count as the
            // linked-course count.
            Assert.Equal(skipped, _playback.GetSkipAheadCount(list, index, EndOfCourseStatus.TransitionToNext));
            // A COMPLETE status skips nothing, whatever follows.
            Assert.Equal(0, _playback.GetSkipAheadCount(list, index, EndOfCourseStatus.COMPLETE));
        }

        [Theory]
        [InlineData(InteractionResponseType.Multiple, "12", 6, 2)]
        [InlineData(InteractionResponseType.Multiple, "6", 6, 6)]
        [InlineData(InteractionResponseType.Game, "12", 6, 6)]
        public void A_press_is_given_to_the_active_learner_holding_that_remote(InteractionResponseType type, string clicker, int pressed, int answer)
        {
            var remotes = new CourseRemotes();
            // E1 holds remote 7 but is inactive, so the press on 7 must go to E2.
            var learners = new EnrolledUserList(null)
            {
                new EnrolledUser { Id = "E1", Remote = "7", Active = false },
                new EnrolledUser { Id = "E2", Remote = "7" },
                new EnrolledUser { Id = "E3", Remote = "8" },
            };

            // The battery value from the press is copied onto the learner that is found.
            var learner = remotes.GetRemoteUser("7", new Press { RemoteID = "A1B2C3D4", RemoteAnswer = "f5", RemoteBattery = "2" }, learners);

            Assert.Equal("E2", learner.Id);
            Assert.Equal("2", learner.RemoteBattery);
            // No learner holds remote 9, so the lookup returns null.
            Assert.Null(remotes.GetRemoteUser("9", new Press(), learners));
            // Per the cases: with Multiple, clicker type "12" turns a pressed 6 into 2, while
            // clicker "6" leaves it 6; with Game the press stays 6 even on clicker "12".
            Assert.Equal(answer, remotes.PossibleResetFriendlyAnswer(type, clicker, pressed));
        }

        /// <summary>A press as the base station reports it.</summary>
        private sealed class Press : IRemote_Answer
        {
            public string RemoteID { get; set; }
            public string RemoteAnswer { get; set; }
            public string RemoteBattery { get; set; }
        }

        [Theory]
        [InlineData("1", "3", true)]
        [InlineData("1", null, false)] // the second question was never answered
        [InlineData(null, "3", false)] // nor the first
        public void All_questions_count_as_answered_only_when_every_active_learner_answered_each_of_them(string first, string second, bool all)
        {
            // Only the first learner is active, so the second learner's missing answers must not
            // change the result.
            var learners = new EnrolledUserList(null) { new EnrolledUser { Remote = "1" }, new EnrolledUser { Remote = "2", Active = false } };
            // Two questions are added for the learners before any answers are recorded against
            // remote "1".
            learners.AddBIQuestionToUsers(1, true);
            learners.AddBIQuestionToUsers(1, true);
            learners.AddBIAnswerToUser(first, "1", 1, 2);
            learners.AddBIAnswerToUser(second, "1", 2, 1);

            Assert.Equal(all, learners.CheckIfAllQuestionsAnswered());
        }

        [Fact]
        public void A_test_course_from_the_database_is_handed_to_the_page_as_course_data()
        {
            // The course is stored before the test that refers to it by CourseID "CO1".
            _db.Get<ICourseRepository>().AddCoursesIncludeFiles(new[] { WithFile("CO1", "COMPANY", null) });
            var question = new Questiontext { QuestionID = "Q2", TestID = "T1", QuestionNumber = 2, Question = "Which?", Correct = "12", Graded = "True" };
            question.Answers.Add(new Answer { QuestionID = "Q2", Number = 11, TestAnswer = "Left" });
            question.Answers.Add(new Answer { QuestionID = "Q2", Number = 12, TestAnswer = "Right" });
            var first = new Questiontext { QuestionID = "Q1", TestID = "T1", QuestionNumber = 1, Question = "Why?", Correct = "1", Graded = "False" };
            first.Answers.Add(new Answer { QuestionID = "Q1", Number = 1, TestAnswer = "So" });
            var test = new Test { TestID = "T1", CourseID = "CO1", Type = "TEST", Passing = "80" };
            test.Questiontexts.Add(question);
            // The questions are saved as number 2, then number 1; the slides below must still come
            // back as Q1, Q2.
            test.Questiontexts.Add(first);
            _db.Get<ITestRepository>().SaveTests(new[] { test });
            var view = new EO.WebBrowser.WebView();
            var api = new WebViewApi(new WebViewFacade(view), false, null);

            var data = new CourseData().GetTestEvalCourseData(_db.Get<ICourseRepository>().GetTestCoursePlusQuestionAndAnswer("CO1"), "TEST");
            api.LoadCourse("en-US", "templates", "templates", "templates", data);

            // LoadCourse must make exactly one page call; its third argument is the course JSON.
            var call = Assert.Single(view.FunctionCalls);
            Assert.Equal("localController.loadCourse", call.Function);
            var course = JObject.Parse((string)call.Arguments[2]);
            // Passing, stored as the text "80", must reach the page as the number 80.
            Assert.Equal(("CO1", 80d), ((string)course["code"], (double)course["passingPercentage"]));
            var slides = course["groups"][0]["slides"];
            Assert.Equal(new[] { "Q1", "Q2" }, slides.Select(s => (string)s["id"]));
            var asked = slides[1]["templateData"]["questionData"];
            // Correct "12" becomes the integer answer id 12, Graded "True" becomes the boolean
            // true, and the question text appears as the first point's text.
            Assert.Equal(("Q2", 12, true, "Which?"), ((string)asked["questionGroupId"], (int)asked["correctAnswerId"], (bool)asked["graded"], (string)asked["points"][0]["text"]));
            Assert.Equal(new[] { "Left", "Right" }, asked["answers"].Select(a => (string)a["reportText"]));
        }
    }
}

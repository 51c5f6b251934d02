/*
 * Drives WebViewApi over WebViewFacade and a browser view object whose FunctionCalls list records
 * each page function the bridge calls, with its arguments, and whose RaiseJSExtInvoke plays the
 * page calling back. xUnit makes a new instance per test, so each test has a fresh view, API and
 * temp folder, and Dispose deletes the folder. Outgoing commands are checked by function name and
 * argument list; page callbacks are checked through the events the API raises and the files it
 * writes. Course loading is traced from a first parse, through caching config.json, to a later
 * load straight from the cache.
 */
using System;
using System.IO;
using System.Linq;
using Alchemy.WebView;
using Alchemy.WebView.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BriraTix.Tests.WebView;

/// <summary>
/// The web view bridge as WebViewControl builds it (WebViewApi over WebViewFacade over the browser view), with
/// the browser stand-in playing the page. WebViewControl itself is a WPF control and is not reached here.
/// </summary>
public sealed class WebViewApiTests : IDisposable
{
    /// <summary>
    /// Address the bridge gives to local course folders; expected as the first argument of parse
    /// and load calls.
    /// </summary>
    private const string CourseUrl = "http://localfiles.courseplayer.example/course/";
    private readonly EO.WebBrowser.WebView _view = new();
    private readonly WebViewApi _api;
    private readonly string _dir = Directory.CreateTempSubdirectory("webview").FullName;

    public WebViewApiTests()
    {
        _api = new WebViewApi(new WebViewFacade(_view), false, null);
    }

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Function names of the recorded calls in call order, for comparing whole sequences.
    /// </summary>
    private string[] Called() => _view.FunctionCalls.Select(c => c.Function).ToArray();

    [Fact]
    public void Commands_call_the_page_controller_with_their_arguments()
    {
        // One second after the Unix epoch, in UTC; the next call passes the same instant as local
        // time.
        var oneSecond = new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc);

        _api.StartCourse();
        _api.AddUser("u1", "Ann", "Lee", "R7");
        _api.UpdateUser("u1", new UserPropertiesModel { RemoteId = "R9", BatteryLevel = "80", Active = true });
        _api.AddRemoteAnswer("u1", "B", oneSecond, "75");
        // Both calls must give 1000 milliseconds, so the bridge converts to epoch milliseconds
        // whatever the DateTime Kind.
        _api.AddRemoteAnswer("u1", "C", oneSecond.ToLocalTime(), "75");
        _api.PauseCourse();
        _api.GetParserPlayerVersions();

        Assert.Equal(new[]
        {
            "controller.startCourse", "controller.addUser", "controller.updateUser", "controller.addUserAnswer",
            "controller.addUserAnswer", "controller.pauseCourse", "PlayerController.getCourseParserPlayerVersions"
        }, Called());
        var calls = _view.FunctionCalls;
        // addUser gets the id, the first and last names joined with a space, then each name on its
        // own and the remote id.
        Assert.Equal(new object[] { "u1", "Ann Lee", "Ann", "Lee", "R7" }, calls[1].Arguments);
        // updateUser's second argument is a JSON string with camelCase property names.
        var properties = JObject.Parse((string)calls[2].Arguments[1]);
        Assert.Equal("R9", (string)properties["remoteId"]);
        Assert.True((bool)properties["active"]);
        Assert.Equal(new object[] { "u1", "B", 1000d, "75" }, calls[3].Arguments);
        Assert.Equal(1000d, calls[4].Arguments[2]);
    }

    [Fact]
    public void Course_is_parsed_by_the_page_cached_and_then_loaded_from_the_cache()
    {
        // The page reports parser version 2.1.0 first; cached courses are compared with it.
        _view.RaiseJSExtInvoke("parserPlayerVersions", "2.1.0", "5.0.0");
        void Load() => _api.LoadCourse("en-US", _dir, _dir, "manifest.xml", primaryCourseVersion: "1.0.0");

        Load();
        // With no cached config.json, the first load only asks the page to parse.
        Assert.Equal("PlayerController.parseCourse", Called().Single());
        Assert.Equal(new object[] { CourseUrl, "en-US", null, false }, _view.FunctionCalls[0].Arguments);

        const string parsed = "{\"courseParserVersion\":\"2.1.0\",\"version\":\"1.0.0\",\"code\":\"C1\"}";
        // The page returns the parsed course; the bridge saves it under
        // locale/en-US/xml/config.json and then loads it, with the locale at argument 11.
        _view.RaiseJSExtInvoke("parsedCourse", parsed, null, "en-US", null);
        Assert.Equal(parsed, File.ReadAllText(Path.Combine(_dir, "locale", "en-US", "xml", "config.json")));
        var loaded = _view.FunctionCalls.Last();
        Assert.Equal("localController.loadCourse", loaded.Function);
        Assert.Equal(CourseUrl, loaded.Arguments[0]);
        Assert.Equal(parsed, loaded.Arguments[2]);
        Assert.Equal("en-US", loaded.Arguments[11]);

        // Clearing the record isolates the second load: the cached parser version 2.1.0 and
        // version 1.0.0 match, so loadCourse is called with no parse.
        _view.FunctionCalls.Clear();
        Load();
        Assert.Equal("localController.loadCourse", Called().Single());
        Assert.Equal(parsed, _view.FunctionCalls[0].Arguments[2]);
    }

    [Fact]
    public void A_playbook_course_in_memory_with_a_subtitle_locale_is_loaded_without_subtitle_data()
    {
        const string data = "{\"code\":\"SB1\"}";
        // Course data given in memory goes straight to loadCourse; the playbook case passes no
        // subtitle data at argument 3 but keeps the subtitle locale at argument 25.
        _api.LoadCourse("en-US", _dir, _dir, "manifest.xml", data, subLocale: "fr-FR", isPlaybook: true);

        var loaded = _view.FunctionCalls.Single();
        Assert.Equal("localController.loadCourse", loaded.Function);
        Assert.Equal(data, loaded.Arguments[2]);
        Assert.Null(loaded.Arguments[3]);
        Assert.Equal("fr-FR", loaded.Arguments[25]);
    }

    [Fact]
    public void The_browser_opens_no_remote_debug_port_outside_debug_mode()
    {
        // Zero is the expected engine setting when debug mode was not requested.
        Assert.Equal(0, EO.WebBrowser.Runtime.DefaultEngineOptions.RemoteDebugPort);
    }

    /// <summary>
    /// Rows: parser 2.0.0 differs from 2.1.0; version 1.0.0 differs from manifest 1.1.0; the
    /// manifest version is missing; the parser version is missing. Each must ask for a new parse.
    /// </summary>
    [Theory]
    [InlineData("2.0.0", "1.0.0", "1.0.0")]
    [InlineData("2.1.0", "1.0.0", "1.1.0")]
    [InlineData("2.1.0", "1.0.0", null)]
    [InlineData(null, "1.0.0", "1.0.0")]
    public void Cached_course_is_parsed_again_when_a_version_differs_or_is_missing(string parserVersion,
        string cachedVersion, string manifestVersion)
    {
        _view.RaiseJSExtInvoke("parserPlayerVersions", "2.1.0", "5.0.0");
        var cached = new JObject { ["courseParserVersion"] = parserVersion, ["version"] = cachedVersion }.ToString();

        Assert.True(_api.ParserCheck(cached, manifestVersion));
    }

    [Fact]
    public void Page_state_events_reach_handlers_with_the_course_report()
    {
        // The page reports its controller loaded before it sends state events.
        _view.RaiseJSExtInvoke("controllerLoaded");
        CourseStateEventArgsModel completed = null;
        _api.CourseCompleteEvent += (_, e) => completed = e;

        const string report = """
            {"courseId":"C1","passingPercentage":80,
             "reportQuestionGroups":[{"questionGroupId":"G1","graded":true,"reportQuestions":[{"questionId":"Q1","correctAnswerId":"2"}]}],
             "users":[{"userId":"u1","remoteId":"R7","passed":true,"score":100,
                       "userAnswers":[{"questionGroupId":"G1","questions":[{"attempt":"1","questionId":"Q1","answerId":"2","responseTime":1.5,"correct":true}]}]}]}
            """;
        // The complete callback carries the slide target JSON, the report JSON and the template
        // name; the raw report is kept beside its parsed form.
        _view.RaiseJSExtInvoke("complete", "{\"group\":\"G1\",\"slide\":\"S3\"}", report, "QuestionV1");

        Assert.NotNull(completed);
        Assert.Equal("G1", completed.SlideTarget.Group);
        Assert.Equal("QuestionV1", completed.TemplateName);
        Assert.Equal(report, completed.CourseReportJson);
        Assert.Equal(80, completed.CourseReport.PassingPercentage);
        Assert.Equal("2", completed.CourseReport.ReportQuestionGroups[0].ReportQuestions[0].CorrectAnswerId);
        var user = completed.CourseReport.Users.Single();
        Assert.True(user.Passed);
        var answer = user.UserAnswers.Single().Questions.Single();
        Assert.Equal(("Q1", "2", true, 1.5), (answer.QuestionId, answer.AnswerId, answer.Correct, answer.ResponseTime));
    }

    [Theory]
    [InlineData("QuestionMultipleV1", SlideType.Question)]
    [InlineData("GameShowV1", SlideType.Game)]
    [InlineData("VideoV1", SlideType.Other)]
    public void Slide_changes_tell_questions_and_games_from_other_slides(string template, SlideType expected)
    {
        SlideType? got = null;
        _api.SlideChangedEvent += (_, e) => got = e.SlideType;

        // The slide type is chosen from the template name alone: question templates give Question,
        // game templates give Game, anything else gives Other.
        _view.RaiseJSExtInvoke("slideChanged", null, null, template);

        Assert.Equal(expected, got);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Player_page_is_served_from_the_templates_folder(bool present)
    {
        // Only the present row writes the index page, so the other row exercises the not-found
        // path.
        if (present)
            File.WriteAllText(Path.Combine(_dir, "PlayerIndex.html"), "<html></html>");
        LoadCompletedEventArgsType completed = null;
        LoadFailedEventArgsType failed = null;
        var indexLoaded = false;
        _api.LoadCompletedEvent += (_, e) => completed = (LoadCompletedEventArgsType)e;
        _api.LoadFailedEvent += (_, e) => failed = (LoadFailedEventArgsType)e;
        _api.IndexPageLoadedEvent += (_, _) => indexLoaded = true;

        // IndexPageLoadedEvent is raised in both rows; then the load either completes with status
        // 200 or fails with status 404.
        _api.LoadSitePage(_dir);

        Assert.True(indexLoaded);
        if (present)
        {
            Assert.Null(failed);
            Assert.Equal("http://localfiles.courseplayer.example/COURSEPLAYER/PlayerIndex.html", completed.Url);
            Assert.Equal(200, completed.HttpStatusCode);
        }
        else
        {
            Assert.Null(completed);
            Assert.Equal(404, failed.HttpStatusCode);
        }
    }

    [Fact]
    public void Company_course_is_loaded_as_a_one_slide_course()
    {
        // The company course is built as JSON with one group holding one CompanySpecificV1 slide,
        // whose question id is the given code and whose answer list is empty.
        _api.LoadCompanySpecific("Safety walk", "en-US", "CO9", _dir, "manifest.xml", "en-US");

        var loaded = _view.FunctionCalls.Single();
        Assert.Equal("localController.loadCourse", loaded.Function);
        var course = JObject.Parse((string)loaded.Arguments[2]);
        Assert.Equal("Safety walk", (string)course["name"]);
        var slide = course["groups"].Single()["slides"].Single();
        Assert.Equal("CompanySpecificV1", (string)slide["template"]);
        Assert.Equal("CO9", (string)slide["templateData"]["questionData"]["questionId"]);
        Assert.Empty(slide["templateData"]["questionData"]["answers"]);
    }
}

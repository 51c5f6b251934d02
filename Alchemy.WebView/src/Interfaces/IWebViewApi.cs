namespace Alchemy.WebView.Interfaces;

using Infrastructure;
using Models;
using System;
using static Alchemy.WebView.Models.CourseStateModel;

/// <summary>
/// Host-facing course player API. Commands run controller script methods, and course and state
/// events come back as the typed events below.
/// </summary>
public interface IWebViewApi
{
    /// <summary>
    /// Raw browser notifications relayed to the host.
    /// </summary>
    event EventHandler ConsoleLogEvent;
    event EventHandler LoadCompletedEvent;
    event EventHandler ClosedEvent;
    event EventHandler NewWindowEvent;
    event EventHandler LoadFailedEvent;
    event EventHandler ScriptCallDoneEvent;
    event EventHandler WorkerProcessFailedEvent;
    event EventHandler CrashReportEvent;
    /// <summary>
    /// Course lifecycle and learner events are raised with CourseEventHandler.
    /// </summary>
    event WebViewApi.CourseEventHandler IndexPageLoadedEvent;
    event WebViewApi.CourseEventHandler ParserVersionsCheckedEvent;
    event WebViewApi.CourseEventHandler ControllerLoadedEvent;
    event WebViewApi.CourseEventHandler CourseStartedEvent;
    event WebViewApi.CourseEventHandler UserEnrolledEvent;
    event WebViewApi.CourseEventHandler UserUpdatedEvent;
    event WebViewApi.CourseEventHandler UserAnsweredEvent;
    /// <summary>
    /// Playback state changes are raised with CourseStateEventHandler.
    /// </summary>
    event WebViewApi.CourseStateEventHandler CoursePlayingEvent;
    event WebViewApi.CourseStateEventHandler CoursePausedEvent;
    event WebViewApi.CourseStateEventHandler CourseStoppedEvent;
    event WebViewApi.CourseStateEventHandler CourseSkippedEvent;
    event WebViewApi.CourseStateEventHandler PrepareQuestionEvent;
    event WebViewApi.CourseStateEventHandler PrepareGameEvent;
    event WebViewApi.CourseStateEventHandler GetInteractionResponsesEvent;
    event WebViewApi.CourseStateEventHandler CourseCompleteEvent;
    event WebViewApi.CourseStateEventHandler CoursePlaybackFailedEvent;
    event WebViewApi.CourseStateEventHandler InteractionGradedEvent;
    event WebViewApi.CourseStateEventHandler QuestionGroupCompleteEvent;
    event WebViewApi.CourseStateEventHandler ExitRequestedEvent;
    event WebViewApi.CourseStateEventHandler ManageRemotesRequestedEvent;
    /// <summary>
    /// Raised when the player moves to another slide or template.
    /// </summary>
    event WebViewApi.TemplateChangedEventHandler SlideChangedEvent;

    /// <summary>
    ///     Perform the equivalent of "return controller.startCourse();"
    ///     Start course playback. If you are using the default slide,
    ///     this method will start the player on your course using your
    ///     course data.
    ///     If you are not using the default slide, you will still need
    ///     to reference this method for your player to work, however,
    ///     your slide may call a different method to start playback.
    /// </summary>
    object StartCourse();

    /// <summary>
    /// Loads the player page from the templates directory, which LoadCourse later relies on.
    /// </summary>
    void LoadSitePage(string templatesPath);

    /// <summary>
    ///     Perform the equivalent of "return controller.loadCourse(Locale, TemplatesPath, CourseBasePath, ManifestPath, CourseData);"
    ///     Clear out the current dataset so a new dataset may be loaded,
    ///     and loading a manifest file or pre-manifest JSON string containing
    ///     course data into the webbroser player, and initializing the
    ///     user data if it was provided and it hasn't been initialized yet.
    /// </summary>
    /// <param name="locale">The locale.</param>
    /// <param name="templatesPath">The HTML templates directory path.</param>
    /// <param name="courseBasePath">Course base directory path</param>
    /// <param name="manifestPath">Full path to the manifest xml file</param>
    /// <param name="courseData">The course data.</param>
    /// <param name="playMode">The play mode.</param>
    /// <param name="passingPercentage">Required grade percentage to pass the course.</param>
    /// <param name="remediationCount">The amount of times for a student to run through the course.</param>
    /// <param name="remediationPrevention">This terminates the remediation loop.</param>
    /// <param name="gameShowEnabled">If false, all interactions are treated as traditionalGames (not a game show)</param>
    /// <param name="audienceResponse">If true, will display the new Audience Response UI on the multiple choice game.</param>
    /// <param name="audienceResponseAutoClose">If true, will show audience responses for a few seconds after the interaction complete and them automatically close the results</param>
    /// <param name="audienceResponseAutoCloseInterval">The number of seconds of delay before closing the responses when autoclose is true.</param>
    /// <param name="showSkip">Allows for skip functionality on GBT.</param>
    /// <param name="debugMode">The debug mode.</param>
    /// <param name="uiLocale">The system locale.</param>
    /// <param name="videoUrl">The video URL.</param>
    /// <param name="videoCaptions">local captions development functionality</param>
    /// <param name="subLocale">local captions development functionality secondary</param>
    /// <param name="isCreator">If this is being run from the course content creator</param>
    /// <param name="previewer">Loading the course for previewing</param>
    /// <param name="isPlaybook">If this load is for the Playbook</param>
    /// <param name="primaryCourseVersion">The course version of the current course being played.</param>
    /// <param name="subtitleCourseVersion">The course version of the secondary course being played.</param>
    /// <param name="localFontPath">The path where fonts are stored in the local system.</param>
    void LoadCourse(
        string locale,
        string templatesPath,
        string courseBasePath,
        string manifestPath,
        string courseData = null,
        InteractionContexts playMode = InteractionContexts.GBT,
        int passingPercentage = 100,
        ActivityBarContexts activityBarUserFormat = ActivityBarContexts.remote_names,
        bool showSkip = false,
        bool debugMode = false,
        string uiLocale = "en-US",
        string videoUrl = null,
        bool? videoCaptions = false,
        int? remediationCount = 2,
        bool? gameShowEnabled = true,
        bool? remediationPrevention = true,
        bool? audienceResponse = false,
        bool? audienceResponseAutoClose = false,
        int? audienceResponseAutoCloseInterval = 8,
        string subLocale = null,
        bool isCreator = false,
        bool isPlaybook = false,
        bool previewer = false,
        string primaryCourseVersion = null,
        string subtitleCourseVersion = null,
        string localFontPath = null);

    /// <summary>
    /// Loads content by courseName and id instead of courseBasePath and courseData. It shares the
    /// play mode, passing percentage, activity bar, skip, debug and font options with LoadCourse.
    /// </summary>
    void LoadCompanySpecific(
        string courseName,
        string locale,
        string id,
        string templatesPath,
        string manifestPath,
        string uiLocale,
        InteractionContexts playMode = InteractionContexts.GBT,
        int passingPercentage = 100,
        ActivityBarContexts activityBarUserFormat = ActivityBarContexts.remote_names,
        bool showSkip = false,
        bool debugMode = false,
        string localFontPath = null);

    /// <summary>
    /// Perform the equivalent of "return controller.playCourse(slideTarget);"
    ///
    /// It's recommended that you avoid calling this method directly due to the
    /// complexity in determining the proper arguments to use. You should only
    /// call this method indirectly via the Controller interface. It is safe
    /// to call directly only in cases where the player is not running and you
    /// need to play back the course starting at a specific scene or section,
    /// like when running as an RTE (Remote Test Environment).
    ///
    /// Otherwise, you will regret it later and be having constant trouble
    /// debugging unusual bugs.
    ///
    /// If the player is NOT currently running and no slideTarget argument is
    /// supplied, it is the equivalent to calling startCourse(). If the player
    /// is currently running or paused, and no slideTarget is provided, it will
    /// resume playback at the current scene and section.
    ///
    /// In all cases, if a slideTarget argument IS supplied, playback will
    /// restart at that point in the course - regardless of the player running
    /// state. If that means a player was just stopped and it's restarting at
    /// some time other than the beginning of the course, or a player was just
    /// paused and will resume playback at a scene other than the one it was
    /// paused within, so be it. Pass a slideTarget in those cases.
    /// It is possible to retrieve the current scene/section position using the
    /// CurrentSectionIndex() and CurrentSceneIndex() methods, if you're really
    /// concerned about returning to the point in the course where pause or stop
    /// was called.
    /// The slideTarget property should have a defined Group and Slide property.
    /// </summary>
    /// <param name="slideTarget">Section index.</param>
    object PlayCourse(SlideTargetModel slideTarget);

    /// <summary>
    /// Perform the equivalent of "return controller.playCourse();"
    /// Play playback action. If the player is currently in a paused
    /// state, then playback will resume. If a player is not loaded,
    /// or if it is loaded but not currently running, use loadCourse
    /// instead.
    /// </summary>
    object PlayCourse();

    /// <summary>
    /// Resumes playback after PauseCourse.
    /// </summary>
    object UnPauseCourse();

    /// <summary>
    /// Perform the equivalent of "return controller.pauseCourse();"
    /// Pause playback action. If a player is not loaded, or if the
    /// player is not running, it will do nothing. Otherwise, it will
    /// pause the player (if it has a pause capability) in the midst
    /// of running a course.
    /// </summary>
    object PauseCourse();

    /// <summary>
    /// Perform the equivalent of "return controller.StopCourse();"
    /// Stop playback action. If a player is not loaded, or if the
    /// player is not running, it will do nothing. Otherwise, it will
    /// stop the player in the midst of running a course. This method
    /// may not fully unload the player, but it will CLEAR out any
    /// state that results from running the course, so it can then be
    /// loaded again without any leftover state variables that might
    /// affect the next course run.
    /// </summary>
    object StopCourse();

    /// <summary>
    /// Get the Course State variable.
    /// </summary>
    CourseState GetCurrentCourseState();

    /// <summary>
    /// Enrols a learner against a remote keypad id; UserEnrolledEvent reports the result.
    /// </summary>
    object AddUser(string userId, string firstName, string lastName, string remoteId);
    /// <summary>
    /// Records a keypad answer with the time it was given and the remote's battery level;
    /// UserAnsweredEvent reports it.
    /// </summary>
    object AddRemoteAnswer(string userId, string answer, DateTime responseTime, string batteryLevel);
    /// <summary>
    /// Changes properties of a learner who is already enrolled.
    /// </summary>
    object UpdateUser(string userId, UserPropertiesModel properties);
    /// <summary>
    /// Signals the player that answer collection for the current interaction has ended.
    /// </summary>
    object InteractionCollectionComplete();
    object GetCurrentInteraction();
    /// <summary>
    /// Returns nothing; ParserVersionsCheckedEvent delivers the versions.
    /// </summary>
    void GetParserPlayerVersions();
}

/*
 * Enums for activity bar user formats, play modes, controller events and controller commands.
 */
namespace Alchemy.WebView.Infrastructure;

public enum ActivityBarContexts
{
    remote_names,
    remotes,
    names,
    ids,
}
public enum InteractionContexts
{
    GBT,
    KIOSK,
    MOUSE_MODE
}

/// <summary>
/// CourseStateModel stores a member's numeric value as its event code, so inserting or reordering
/// members changes the codes that are sent.
/// </summary>
public enum ControllerEvents
{
    playing,
    paused,
    stopped,
    skipped,
    complete,
    preparingQuestion,
    preparingGame,
    asking,
    graded,
    questionComplete,
    error,
    slideChanged,
    manageRemotesRequested,
    parsedCourse,
    parserPlayerVersions,
    controllerLoaded,
    userEnrolled,
    userUpdated,
    userAnswered,
    courseStarted,
    allAnswered,
    /// <summary>
    /// Last member, so its value is 21.
    /// </summary>
    courseState
}
public enum ControllerCommands
{
    loadCourse,
    parseCourse,
    startCourse,
    playCourse,
    pauseCourse,
    unPauseCourse,
    stopCourse,
    getCurrentCourseState,
    addUser,
    addUserAnswer,
    updateUser,
    getCurrentInteraction,
    interactionCollectionComplete,
    getCourseParserPlayerVersions,
    // The page's script objects the commands are called on.
    controller,
    PlayerController,
    localController
}

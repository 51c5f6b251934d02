/*
 * Adapts the player's course commands to the embedded web view control. Each call is forwarded to
 * the control's WebViewApi, or straight to its WebView for the blank page. Thirteen of the fifteen
 * methods wrap the forward in try/catch, log any exception and report it as false, so exceptions
 * from the control do not reach the caller. LoadSitePage and LoadBlankPage have no such guard and
 * return true whenever they complete. Only GetCurrentCourseState and StopCourse pass an API result
 * back; the service keeps no state beyond its injected dependencies.
 */
using System;
using System.Windows;
using BriraTix.Core.Interface;
using Prism.Events;
using Alchemy.WebView;
using Alchemy.WebView.Infrastructure;
using Alchemy.WebView.Models;
// ReSharper disable UnusedMember.Global
// ReSharper disable UnusedMethodReturnValue.Global

namespace BriraTix.Player.Services;
public class WebViewControlService : IWebViewControlService
{
    private readonly ICustomLogger _logger;
    private readonly IQuatetroConfig _quatetroConfig;
    /// <summary>
    /// The single control that every command targets; this service neither creates nor disposes it.
    /// </summary>
    private readonly WebViewControl _webViewControl;
    private readonly IEventAggregator _eventAggregator;

    public WebViewControlService(WebViewControl webViewControl,
                                 ICustomLogger logger, 
                                 IQuatetroConfig quatetroConfig, 
                                 IEventAggregator eventAggregator)
    {
        _webViewControl = webViewControl;
        _quatetroConfig = quatetroConfig;
        _logger = logger;
        _eventAggregator = eventAggregator;
    }

    /// <summary>
    /// Navigates to the site page.
    /// </summary>
    /// <param name="templatesPath">The templates path.</param>
    /// <returns></returns>
    public bool LoadSitePage(string templatesPath)
    {
        // An exception from the API propagates from here unlogged; true only means that the call
        // completed.
        _webViewControl.WebViewApi.LoadSitePage(templatesPath);
        return true;
    }

    /// <summary>
    /// Loads a blank page titled with the given course state.
    /// </summary>
    /// <param name="courseState">The course state.</param>
    /// <returns></returns>
    public bool LoadBlankPage(CourseStateModel.CourseState courseState)
    {
        // The enum value is interpolated into the title, giving the member's name, or its number
        // if the value is not a named member; the body is an empty black page.
        _webViewControl.WebView.LoadHtml($"<!DOCTYPE html><html><head><title>{courseState}</title></head><body style='background:#000'></body></html>");
        return true;
    }

    
    /// <summary>
    /// Starts the course
    /// </summary>
    /// <returns></returns>
    public bool StartCourse()
    {
        try
        {
            _webViewControl.WebViewApi.StartCourse();
        }
        catch (Exception ex)
        {
            // A false return means the API threw and the exception has been logged; nothing is
            // retried.
            _logger.LogException(ex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Loads the company specific content
    /// </summary>
    /// <param name="text">the text to load</param>
    /// <param name="locale">the course locale</param>
    /// <param name="id">the id of the object to load</param>
    /// <param name="templatesPath"></param>
    /// <param name="manifestPath"></param>
    /// <param name="playMode"></param>
    /// <param name="passingPercentage"></param>
    /// <param name="activityBarUserFormat"></param>
    /// <param name="showSkip"></param>
    /// <param name="debugMode"></param>
    /// <param name="uiLocale">the user interface locale</param>
    /// <param name="localFontPath"></param>
    /// <returns></returns>
    public bool LoadCompanySpecific(string text, string locale, string id, string templatesPath, string manifestPath, 
                                    InteractionContexts playMode, int passingPercentage, ActivityBarContexts activityBarUserFormat, 
                                    bool showSkip, bool debugMode, string uiLocale, string localFontPath)
    {
        try
        {
            // Arguments are reordered for the API: uiLocale moves to sixth place, ahead of
            // playMode, instead of sitting near the end as in this signature. Several neighbouring
            // parameters are strings, so a wrong order would still compile.
            _webViewControl.WebViewApi.LoadCompanySpecific(text, locale, id, templatesPath, manifestPath, uiLocale, playMode, passingPercentage, activityBarUserFormat, showSkip, debugMode, localFontPath);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the current course state.
    /// </summary>
    /// <returns></returns>
    public CourseStateModel.CourseState? GetCurrentCourseState()
    {
        try
        {
            // null here signals that the API call threw and the exception was logged.
            return _webViewControl.WebViewApi.GetCurrentCourseState();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
        return null;
    }

    /// <summary>
    /// Plays the course
    /// </summary>
    /// <returns></returns>
    public bool PlayCourse()
    {
        try
        {
            _webViewControl.WebViewApi.PlayCourse();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Unpauses the course
    /// </summary>
    /// <returns></returns>
    public bool UnPauseCourse()
    {
        try
        {
            // Neither this method nor PauseCourse checks the current state before forwarding;
            // GetCurrentCourseState is the way to query it.
            _webViewControl.WebViewApi.UnPauseCourse();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Pauses the course.
    /// </summary>
    /// <returns></returns>
    public bool PauseCourse()
    {
        try
        {
            _webViewControl.WebViewApi.PauseCourse();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Stops the course.
    /// </summary>
    /// <returns></returns>
    public object StopCourse()
    {
        try
        {
            // The API result is returned unchanged as object, but on an exception the boxed value
            // false comes back instead, so callers must check its type before using it.
            return _webViewControl.WebViewApi.StopCourse();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
    }

    public bool AddRemoteAnswer(string userid, string answer, DateTime responseTime, string batteryLevel)
    {
        try
        {
            // The answer, time and battery level are forwarded as given, without checks here.
            _webViewControl.WebViewApi.AddRemoteAnswer(userid, answer, responseTime, batteryLevel);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
        return true;
    }

    public bool GetCourseData()
    {
        try
        {
            // GetCurrentInteraction's result is not kept; the bool only reports whether the call
            // completed without throwing.
            _webViewControl.WebViewApi.GetCurrentInteraction();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
        return true;
    }

    public bool AddUser(string userId, string firstName, string lastName, string remoteId)
    {
        try
        {
            // All four identifiers are passed through unchanged, nulls included.
            _webViewControl.WebViewApi.AddUser(userId, firstName, lastName, remoteId);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
        return true;
    }

    public bool UpdateUser(string userId, UserPropertiesModel userPropertiesModel)
    {
        try
        {
            // The service does not inspect userPropertiesModel before forwarding it.
            _webViewControl.WebViewApi.UpdateUser(userId, userPropertiesModel);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Signals that the interaction collection is complete.
    /// </summary>
    /// <returns></returns>
    public bool InteractionComplete()
    {
        try
        {
            // The public name InteractionComplete maps to the API's InteractionCollectionComplete.
            _webViewControl.WebViewApi.InteractionCollectionComplete();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Loads the Course.
    /// </summary>
    /// <returns>Boolean based on whether or not the course was successfully loaded</returns>
    public bool LoadCourse(string courseLocale,
                           string templatesPath,
                           string courseBasePath,
                           string manifestPath,
                           string courseData,
                           InteractionContexts playMode,
                           int passingPercentage,
                           ActivityBarContexts activityBarUserFormat, 
                           bool showSkip,
                           bool debugMode,
                           string videoUrl, 
                           bool captionsEnabled, 
                           int? remediationCount,
                           bool? gameShowEnabled,
                           bool? remediationPrevention, 
                           bool? audienceResponse, 
                           bool? audienceResponseAutoClose, 
                           int? audienceResponseAutoCloseInterval, 
                           string subLocale, 
                           string uiLocale,
                           bool isCreator,
                           bool isPlaybook,
                           bool isPreviewer, 
                           string primaryCourseVersion, 
                           string subtitleCourseVersion, 
                           string localFilePath)                        
    {
        try
        {
            // uiLocale goes eleventh here, before videoUrl, although it comes much later in this
            // method's parameters; the other arguments keep their relative order. With many
            // adjacent strings and nullable flags, a shifted argument would compile silently, so
            // check positions against the API when editing.
            _webViewControl.WebViewApi.LoadCourse(courseLocale, 
                                                  templatesPath, 
                                                  courseBasePath, 
                                                  manifestPath, 
                                                  courseData, 
                                                  playMode, 
                                                  passingPercentage, 
                                                  activityBarUserFormat, 
                                                  showSkip, 
                                                  debugMode, 
                                                  uiLocale, 
                                                  videoUrl, 
                                                  captionsEnabled, 
                                                  remediationCount, 
                                                  gameShowEnabled, 
                                                  remediationPrevention, 
                                                  audienceResponse, 
                                                  audienceResponseAutoClose, 
                                                  audienceResponseAutoCloseInterval, 
                                                  subLocale, 
                                                  isCreator, 
                                                  isPlaybook, 
                                                  isPreviewer, 
                                                  primaryCourseVersion, 
                                                  subtitleCourseVersion, 
                                                  localFilePath);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            // false means the load call threw, and the exception has already been logged above.
            return false;
        }
        return true;
    }
}

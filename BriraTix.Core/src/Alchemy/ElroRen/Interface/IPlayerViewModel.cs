/*
 * Contract of the course player: loading a course by code, playing a list of IPlylist entries
 * through the current ISequencer, pausing, skipping and closing, and handling answers from
 * enrolled users' remotes. The six Close...View methods each have an event of the same base name,
 * so other code can react when that view closes. Caption strings such as Close and Of are
 * getter-only. Most state and display members have setters, so both the view and other code can
 * change them.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Models;
using Alchemy.WebView.Models;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using ListCollectionView = System.Windows.Data.ListCollectionView;
using Screen = System.Windows.Forms.Screen;

namespace BriraTix.Core.Interface
{
    public interface IPlayerViewModel
    {
        void UnloadPlayer(bool clearPlaylist);
        void StopCourse();
        void UnloadCourse();
        /// <summary>
        /// courseReport defaults to null, so a caller can record an end-of-course status without a
        /// report.
        /// </summary>
        void CreateTr(EndOfCourseStatus status, CourseReportModel courseReport = null);
        void ScoreUsersBiAnswers();
        void ModulePauseScreenSetup();
        void LoadAndPlayCourse();
        void LoadPlayer(string courseCode);

        #region CloseViews
        void ClosePlayerView(bool clearPlaylist);
        void CloseExitView();
        void CloseBarChartView();
        void CloseIdentifyPopupView();
        void StopBarChartTimer();
        void StopActivityPauseTimer();
        void CloseChangePopupView();
        void CloseRemovePopupView();
        event EventHandler CloseRemovePopupViewEvent;
        event EventHandler CloseChangePopupViewEvent;
        event EventHandler CloseIdentifyPopupViewEvent;
        event EventHandler CloseBarChartViewEvent;
        event EventHandler CloseExitViewEvent;
        event EventHandler ClosePlayerViewEvent;
        #endregion

        void ChangeFilter(object selItem);
        void PlayNextFileInSequencer(int num);
        bool CheckIfAllQuestionsAnswered();
        /// <summary>
        /// Its object-to-bool shape matches Predicate&lt;object&gt;, so it can be assigned as the
        /// Filter of a collection view such as EnrolledUsersCollectionView.
        /// </summary>
        bool ShowOnlyActive(object sender);
        void StartRemotesUnansweredTimer();

        void StartCloseTimer();
        void CheckToSeeIfAllUsersAnswered(bool calledFromManageRemotes);
        void StartPlayerAnsweringTimer();
        void DisposePlayerAnsweringTimer();
        IEnrolledUserList UserEnrolledList { get; set; }
        bool StatusTopLeftRemoveDisplayRemote { get; set; }
        bool IsOKButtonEnabled { get; set; }
        bool UserSkippedWithKeys { get; set; }
        bool IsGbt { get; }
        bool IsKiosk { get; }
        string Close { get; }

        bool ClosingWindowInApp { get; set; }
        bool RemoteUnansweredBusy { get; set; }
        System.Windows.Input.ICommand PlayerCloseExitViewCommand { get; }
        System.Windows.Input.ICommand PlayerCloseViewCommand { get; }
        System.Windows.Input.ICommand PlayerCloseViewEditPlaylistCommand { get; }
        System.Windows.Input.ICommand PlayerExitViewCommand { get; }
        System.Windows.Input.ICommand PlayerSkipFileCommand { get; }
        System.Windows.Input.ICommand OpenManageRemotesCommand { get; }
        System.Windows.Input.ICommand PlayerSkipSectionCommand { get; }
        System.Windows.Input.ICommand PlayerPlaylistContinueCommand { get; }
        bool PlayBackIsPaused { get; set; }
        System.Collections.ObjectModel.ObservableCollection<IMenuCourseItem> EnrolledCourses { get; }
        /// <summary>
        /// CoursePlaylistList and CoursePlaylistIndex are both settable and nothing here keeps the
        /// index inside the list's bounds, so code setting one must check the other.
        /// </summary>
        IList<IPlylist> CoursePlaylistList { get; set; }
        int CoursePlaylistIndex { get; set; }
        /// <summary>
        /// The current ISequencer carries its own settable SequencerIndex and SequencerList of
        /// ISequencerData.
        /// </summary>
        ISequencer CurrentSequencer { get; set; }
        int LastSavedUnansweredCount { get; set; }
        bool IsCloseButtonEnabled { get; set; }
        bool IsPauseButtonEnabled { get; set; }
        bool IsExitPlayerButtonEnabled { get; set; }
        string PlayerText { get; set; }
        string ShowFirstName { get; set; }
        string ShowId { get; set; }
        string ShowLastName { get; set; }
        string ShowRemote { get; set; }
        Visibility ShowWebView { get; set; }
        string ShowUnansweredUsers { get; set; }
        string ShowUnansweredUsersCount { get; set; }
        string PopupMsg { get; set; }
        string PopupFirstName { get; set; }
        string PopupLastName { get; set; }
        string PopupRemoteId { get; set; }
        string ChangeRmtBackgroundColor { get; set; }
        string ChangeRmtForegroundColor { get; set; }
        Visibility ShowMsg { get; set; }
        Visibility ShowPauseView { get; set; }

        string TabHeaderText { get; }
        int UnansweredCount { get; }
        System.Collections.ObjectModel.ObservableCollection<IEnrolledUser> UnansweredUsers { get; }
                
        bool StatusTopLeftDisplayRemote { get; set; }
        System.Collections.ObjectModel.ObservableCollection<IEnrolledUser> UnansweredUserList { get; }
        /// <summary>
        /// A WPF ListCollectionView, so filtering, sorting and grouping of enrolled users happen on
        /// the view, not on the underlying collection.
        /// </summary>
        ListCollectionView EnrolledUsersCollectionView { get; set; }
        
        /// <summary>
        /// A System.Threading.Timer, unlike the System.Timers handlers of IPlayerTimer; its
        /// callback runs on a thread-pool thread, so any WPF object it touches must be reached
        /// through the dispatcher.
        /// </summary>
        System.Threading.Timer RemoteUnansweredTimer { get; set; }
                
        bool AutoClosed { get; set; }
        bool CanStartQuestionAnswer { get; set; }

        System.Windows.Window PlayerWindow { get; set; }
        int NoOfCoursesCompleted { get; set; }
        string Playlistcontinuetext { get; }
        string Of { get; }
        string TrainingActivitiesComplete { get; }
        string Loadingnextactivity { get; }

        /// <summary>
        /// CurrentScreen is a Windows Forms Screen through the alias at the top, so this WPF
        /// contract also depends on System.Windows.Forms.
        /// </summary>
        Screen CurrentScreen { get; set; }
        IList<IAudienceResponseResult> AudienceResponseGraph { get; set; }
        bool UpdatingUserInCP { get; set; }
    }
}

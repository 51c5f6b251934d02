/*
 * Ends the current course early and records how it ended. Execute scores the answers first. If
 * every question is answered, it records Complete and skips at once. Otherwise it publishes a
 * Yes/No message and waits for the reply on the event aggregator, which records IncompleteOverride
 * or Incomplete before skipping. SkipCourse then updates the menu flags, stops any clicker
 * question period, unloads the course and moves the playlist index past linked entries. Errors on
 * either path are logged with a cached generic error text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using BriraTix.Core;
using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using Prism.Events;
using Prism.Ioc;

namespace BriraTix.Player.Commands
{
    public class CourseSkipCommand : ICourseSkipCommand
    {
        #region declarations

        private readonly ICustomLogger _customLogger;
        private readonly IMessages _messages;
        private readonly IContainerProvider _containerProvider;
        private readonly IPlayerViewModel _viewModel;
        private readonly ICoursePlayback _coursePlayback;

        /// <summary>
        /// Stays null until the first error needs it, then holds the looked-up text.
        /// </summary>
        private string _genericErrorMessage;

        /// <summary>
        /// Set on each skip to the number of linked playlist entries after the current one; it is
        /// only read inside SkipCourse.
        /// </summary>
        private int _linkCount;

        #endregion

        public CourseSkipCommand(IContainerProvider containerProvider, IPlayerViewModel vm)
        {
            _viewModel = vm;
            _containerProvider = containerProvider;
            _messages = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _coursePlayback = _containerProvider.Resolve<ICoursePlayback>();
        }

        #region fields

        private string GenericErrorMessage
        {
            get
            {
                // The lookup runs once and later calls reuse the stored text, unless getMessage
                // returned null, in which case it is repeated.
                return _genericErrorMessage ?? (_genericErrorMessage = _messages.getMessage("GenericErrorText"));
            }
        }

        #endregion

        #region Command

        public bool CanExecute(object param)
        {
            // The command is always enabled, and CanExecuteChanged is never raised here.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                CreateTrainingRecordQuestion();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionDisplayCustomText(ex, GenericErrorMessage);
            }
        }

        #endregion

        #region Methods

        private void CreateTrainingRecordQuestion()
        {
            try
            {
                _viewModel.ScoreUsersBiAnswers();

                // Answers are scored just above, so this check sees the current results.
                if (_viewModel.CheckIfAllQuestionsAnswered()) //all questions answered create training record
                {
                    _viewModel.CreateTr(EndOfCourseStatus.Complete);
                    _customLogger.Log("QUATETRO tracker -- Course skipped out of. Status: COMPLETE", Category.Debug, Priority.Medium);
                    SkipCourse();
                }
                else
                {
                    var eventAgg = _containerProvider.Resolve<IEventAggregator>();
                    // Subscribing before Publish means a reply raised while publishing still
                    // reaches the handler.
                    eventAgg.GetEvent<MessageReplyEvent>().Subscribe(HandleUploadPartialTrainingRecordMessageReply);
                    var msgEvent = eventAgg.GetEvent<MessageEvent>();
                    var msg = new Message()
                    {
                        CreatedDateTime = DateTime.Now,
                        InformationalMessage = _messages.getMessage("UploadPartialTrainingRecordMessage"),
                        MessageBoxButton = MessageBoxButton.YesNo,
                        MessageBoxImage = MessageBoxImage.Information
                    };
                    // The method ends here without skipping; the course is only left once the
                    // reply handler runs.
                    msgEvent.Publish(msg);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionDisplayCustomText(ex, GenericErrorMessage);
            }
        }

        private void HandleUploadPartialTrainingRecordMessageReply(IMessageReply obj)
        {
            try
            {
                var eventAgg = _containerProvider.Resolve<IEventAggregator>();
                // Unsubscribing first makes each subscription handle exactly one reply, so replies
                // to later, unrelated messages do not skip again.
                eventAgg.GetEvent<MessageReplyEvent>().Unsubscribe(HandleUploadPartialTrainingRecordMessageReply);
                // Only Yes records the override; any other result, including No, records plain
                // Incomplete.
                if (obj.MessageBoxResult == MessageBoxResult.Yes)
                {
                    _viewModel.CreateTr(EndOfCourseStatus.IncompleteOverride);
                    _customLogger.Log("QUATETRO tracker -- Course skipped out of. Status: INCOMPLETE User Override: True", Category.Debug, Priority.Medium);
                }
                else
                {
                    _viewModel.CreateTr(EndOfCourseStatus.Incomplete);
                    _customLogger.Log("QUATETRO tracker -- Course skipped out of. Status: INCOMPLETE User Override: False", Category.Debug, Priority.Medium);
                }
                SkipCourse();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionDisplayCustomText(ex, GenericErrorMessage);
            }
        }

        /// <summary>
        /// The playlist entry at CoursePlaylistIndex must match an enrolled course by code; First
        /// throws otherwise, and the callers' catch blocks log it.
        /// </summary>
        private void SkipCourse()
        {
            //Mark this course complete in menu
            _viewModel.EnrolledCourses.First(p => p.CourseId == _viewModel.CoursePlaylistList[_viewModel.CoursePlaylistIndex].CourseCode).CourseTaken = true;
            //Remove next course
            _viewModel.EnrolledCourses.First(p => p.CourseId == _viewModel.CoursePlaylistList[_viewModel.CoursePlaylistIndex].CourseCode).NextCourse = false;

            var appState = _containerProvider.Resolve<IAppState>();

            // The serial question period is ended only when a question is playing and the play
            // mode is "clicker" in any letter case.
            if (_containerProvider.Resolve<ISerialClass>().PlayingQuestion && appState.PlayMode.ToUpper() == "CLICKER")
            {
                _containerProvider.Resolve<ISerialClass>().EndQuestionAnswerPeriod();
                _containerProvider.Resolve<ISerialClass>().PlayingQuestion = false;
            }

            _containerProvider.Resolve<IRealTimeFeedbackViewModel>("SingletonRealTimeFeedbackViewModel").ResetRealTimeFeedback();

            //Stop this course in the player.
            _viewModel.UnloadCourse();

            //Check if have skipped part of a 3d course.
            _linkCount = _coursePlayback.GetLinkCourseCount(_viewModel.CoursePlaylistList, _viewModel.CoursePlaylistIndex);
            // For example, index 2 with one linked entry becomes 3 here, then 4 below, so the
            // linked part is passed over along with the course.
            _viewModel.CoursePlaylistIndex += _linkCount;

            _viewModel.CoursePlaylistIndex++;

            //Mark Next Course in menu; past the last course there is none.
            if (_viewModel.CoursePlaylistIndex < _viewModel.CoursePlaylistList.Count)
            {
                // Reached only while the new index is still inside the playlist; after the last
                // course no entry is flagged as next.
                _viewModel.EnrolledCourses.First(p => p.CourseId == _viewModel.CoursePlaylistList[_viewModel.CoursePlaylistIndex].CourseCode).CourseTaken = false;
                _viewModel.EnrolledCourses.First(p => p.CourseId == _viewModel.CoursePlaylistList[_viewModel.CoursePlaylistIndex].CourseCode).NextCourse = true;
            }

            _viewModel.ModulePauseScreenSetup();

            // This is incremented for every skip, whatever status was recorded.
            _viewModel.NoOfCoursesCompleted++;
        }

        #endregion
    }
}

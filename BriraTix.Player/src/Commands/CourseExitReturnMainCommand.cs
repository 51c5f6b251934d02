/*
 * Ends a course early and returns to the main view. When the pause view is not showing, it first
 * scores the answers and writes a training record. In non-self-service mode, a fully answered
 * course is recorded COMPLETE at once. Otherwise a Yes/No question is published through the event
 * aggregator, and the reply decides between INCOMPLETE_USERTRAININGCHECK and INCOMPLETE before
 * exiting. In any other mode the record is COMPLETE or INCOMPLETE with no question. ExitCourse
 * then tears down feedback, the exit view and the player, and in non-self-service mode runs the
 * training record check.
 */
using System;
using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using Prism.Events;
using Prism.Ioc;
using Alchemy.WebView.Models;
using System.Windows;

namespace BriraTix.Player.Commands
{
    public class CourseExitReturnMainCommand : ICourseExitReturnMainCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _messages;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly IPlayerViewModel _playerViewModel;
        private readonly ITrainingRecordCheckCommand _trainingRecordCheckCommand;
        private readonly IEventAggregator _eventAggregator;
        private readonly IContainerProvider _containerProvider;

        public CourseExitReturnMainCommand(IPlayerViewModel playerViewModel,
            ICustomLogger customLogger, IQuatetroConfig quatetroConfig,
            IMessages messages,
            ITrainingRecordCheckCommand trainingRecordCheckCommand, IEventAggregator eventAggregator, IContainerProvider containerProvider)
        {
            _playerViewModel = playerViewModel;
            _customLogger = customLogger;
            _quatetroConfig = quatetroConfig;
            _messages = messages;
            _trainingRecordCheckCommand = trainingRecordCheckCommand;
            _eventAggregator = eventAggregator;
            _containerProvider = containerProvider;
        }

        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                // When the pause view is visible, no training record is written and the course
                // exits directly.
                if (_playerViewModel.ShowPauseView != Visibility.Visible)
                {
                    // Only the value "no" (case-insensitive) takes the question path. Any other
                    // value, "yes" included, records without asking.
                    if (_quatetroConfig.getConfigValue("//training_module//selfservice_mode").Equals("no",
                            StringComparison.InvariantCultureIgnoreCase))
                    {
                        CreatTrainingRecordQuestion();
                        // The question path calls ExitCourse itself, either at once or after the
                        // reply arrives. Falling through would exit before the user answers, or
                        // exit twice.
                        return;
                    }
                    CreateTrainingRecord();
                }
                ExitCourse();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }

        private void CreatTrainingRecordQuestion()
        {
            try
            {
                // Answers are scored first, as in CreateTrainingRecord, so the check and the
                // record see them.
                _playerViewModel.ScoreUsersBiAnswers();

                if (_playerViewModel.CheckIfAllQuestionsAnswered())
                {
                    // Since not in self service mode, we always must save and output results. Upon kiosk return, everything is reset.
                    _playerViewModel.CreateTr(EndOfCourseStatus.COMPLETE, null);

                    _customLogger.Log("QUATETRO tracker -- Course exited early. Return to Main. Status: COMPLETE",
                        Category.Info,
                        Priority.None);

                    ExitCourse();
                }
                else
                {
                    // The reply handler is subscribed before the question is published, so it is
                    // already registered whenever the reply is raised.
                    _eventAggregator.GetEvent<MessageReplyEvent>().Subscribe(HandleUploadPartialTrainingRecordMessageReply);
                    var eventAggMsgQuestion = _eventAggregator.GetEvent<MessageEvent>();
                    IMessage msgResultQuestion = new Message
                    {
                        CreatedDateTime = DateTime.Now,
                        InformationalMessage = _messages.getMessage("UploadPartialTrainingRecordMessage"),
                        MessageBoxButton = MessageBoxButton.YesNo,
                        MessageBoxImage = MessageBoxImage.Question
                    };
                    eventAggMsgQuestion.Publish(msgResultQuestion);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }

        }

        /// <summary>
        /// Handles the reply to the partial-record question, then exits the course. Only Yes
        /// records INCOMPLETE_USERTRAININGCHECK; No or any other result records INCOMPLETE.
        /// </summary>
        private void HandleUploadPartialTrainingRecordMessageReply(IMessageReply obj)
        {
            try
            {
                // The handler unsubscribes first, so only one reply is handled per question. Later
                // MessageReplyEvent replies to other messages then cannot create further records
                // here.
                _eventAggregator.GetEvent<MessageReplyEvent>().Unsubscribe(HandleUploadPartialTrainingRecordMessageReply);
                if (obj.MessageBoxResult == MessageBoxResult.Yes)
                {
                    _playerViewModel.CreateTr(EndOfCourseStatus.INCOMPLETE_USERTRAININGCHECK, null);

                    _customLogger.Log("QUATETRO tracker -- Course exited early. Return to Main. Status: INCOMPLETE User Override: True",
                        Category.Info,
                        Priority.None);
                }
                else
                {
                    _playerViewModel.CreateTr(EndOfCourseStatus.INCOMPLETE, null);

                    _customLogger.Log("QUATETRO tracker -- Course exited early. Return to Main. Status: INCOMPLETE User Override: False",
                        Category.Info,
                        Priority.None);
                }

                ExitCourse();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Scores the answers and writes a record without asking the user. The status starts as
        /// COMPLETE and becomes INCOMPLETE if any question is unanswered; for example, 9 of 10
        /// answered gives INCOMPLETE.
        /// </summary>
        private void CreateTrainingRecord()
        {
            _playerViewModel.ScoreUsersBiAnswers();



            var checkQuestionsAnswered = _playerViewModel.CheckIfAllQuestionsAnswered();

            var status = EndOfCourseStatus.COMPLETE;

            if (!checkQuestionsAnswered)
                status = EndOfCourseStatus.INCOMPLETE;

            _playerViewModel.CreateTr(status, null);

            if (checkQuestionsAnswered)
                _customLogger.Log("QUATETRO tracker -- Course exited early. Return to Main. Status: COMPLETE",
                    Category.Info,
                    Priority.None);
            else
                _customLogger.Log("QUATETRO tracker -- Course exited early. Return to Main. Status: INCOMPLETE",
                    Category.Info,
                    Priority.None);
        }

        /// <summary>
        /// Runs in a fixed order: reset real-time feedback, close the exit view, close the player,
        /// unload the course, and only in non-self-service mode run the training record check.
        /// </summary>
        private void ExitCourse()
        {
            // Resolves the named registration "SingletonRealTimeFeedbackViewModel", so it resets
            // the same instance the rest of the app uses.
            var _realTimeFeedbackViewModel = _containerProvider.Resolve<IRealTimeFeedbackViewModel>("SingletonRealTimeFeedbackViewModel");
            _realTimeFeedbackViewModel.ResetRealTimeFeedback();
            // Close player exit view
            _playerViewModel.PlayerCloseExitViewCommand.Execute(null);
            //Close player
            _playerViewModel.PlayerCloseViewCommand.Execute(null);
            _playerViewModel.UnloadCourse();
            if (_quatetroConfig.getConfigValue("//training_module//selfservice_mode").Equals("no",
                StringComparison.InvariantCultureIgnoreCase))
            {
                _trainingRecordCheckCommand.Execute(null);
            }
        }
    }
}

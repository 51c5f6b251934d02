/*
 * Holds the state behind the feedback views: pass and fail counts, active users whose latest
 * answer was wrong, and a per-user list of wrong answers. Update rebuilds all three from a course
 * report, ResetRealTimeFeedback clears them, and change notifications drive the bound views.
 * Showing or hiding the view goes through an authentication child window or an OK/Cancel
 * confirmation, and only ToggleHideView flips visibility. Closing raises an event and closes any
 * child window still held.
 */
using Alchemy.RealTimeFeedback.Model;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using Alchemy.WebView.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Alchemy.RealTimeFeedback.ViewModel;

public class RealTimeFeedbackViewModel : ObservableObject, IRealTimeFeedbackViewModel
{
    #region Constructors

    /// <summary>
    /// The view starts hidden with empty collections, so views bound before the first Update show
    /// nothing rather than null.
    /// </summary>
    public RealTimeFeedbackViewModel(IContainerProvider containerProvider, IEventAggregator eventAggregator, IMessages messages, IRegionManager regionManager, ICustomLogger customLogger)
    {
        _containerProvider = containerProvider;
        _eventAggregator = eventAggregator;
        _sisMsg = messages;
        _regionManager = regionManager;
        _customLogger = customLogger;

        _isVisible = Visibility.Hidden;

        _users = new ObservableCollection<FacilitatorUser>();
        _missedLastQuestionUsers = new ObservableCollection<UserModel>();
    }

    #endregion
    #region Events

    public event EventHandler CloseRealTimeFeedbackViewEvent;

    #endregion
    #region Private Constants

    private const int MessageHeight = 200;
    private const int MessageWidth = 360;

    #endregion
    #region Private Fields

    private readonly ICustomLogger _customLogger;

    private readonly IEventAggregator _eventAggregator;

    private readonly IRegionManager _regionManager;

    private readonly IMessages _sisMsg;

    private readonly IContainerProvider _containerProvider;

    private Visibility _isVisible;

    private ObservableCollection<UserModel> _missedLastQuestionUsers;

    /// <summary>
    /// Set when ShowHideControls opens the authentication window and never cleared; ToggleHideView
    /// and CloseRealTimeFeedbackView reuse it.
    /// </summary>
    private IShowChildWindow _objShowChildWindow;
    private ObservableCollection<FacilitatorUser> _users;

    private string _usersNotPassingTextBlockValueText;
    private string _usersPassingTextBlockValueText;

    #endregion

    #region Public Properties    

    public ObservableCollection<FacilitatorUser> Users
    {
        get => _users;
        set
        {
            _users = value;
            RaisePropertyChanged("Users");
        }
    }

    public string UsersPassingTextBlockValueText
    {
        get => _usersPassingTextBlockValueText;
        set
        {
            _usersPassingTextBlockValueText = value;
            RaisePropertyChanged("UsersPassingTextBlockValueText");
        }
    }

    public string UsersNotPassingTextBlockValueText
    {
        get => _usersNotPassingTextBlockValueText;
        set
        {
            _usersNotPassingTextBlockValueText = value;
            RaisePropertyChanged("UsersNotPassingTextBlockValueText");
        }
    }

    public Visibility RealTimeFeedbackViewIsVisible => _isVisible;

    public ObservableCollection<UserModel> MissedLastQuestionUsers
    {
        get => _missedLastQuestionUsers;
        set
        {
            _missedLastQuestionUsers = value;
            RaisePropertyChanged("MissedLastQuestionUsers");
        }
    }

    #endregion



    #region ICommands

    public ICommand ShowHideControlsViewCommand => new DelegateCommand(ShowHideControls);

    #endregion

    #region IRealTimeFeedbackViewModel Interface Actions    

    /// <summary>
    /// A null CourseReport throws at once. A null Users list is caught inside both summary methods
    /// but throws in AddUsersToIncorrectResponseList, which has no try block.
    /// </summary>
    public void Update(CourseStateEventArgsModel model)
    {
        UpdateCourseSummary(model.CourseReport.Users);
        UpdateMissedQuestionSummary(model.CourseReport.Users);

        AddUsersToIncorrectResponseList(model.CourseReport);
    }

    /// <summary>
    /// Builds one entry for each user with at least one incorrect question, listing every miss
    /// under a numbered label.
    /// </summary>
    private void AddUsersToIncorrectResponseList(CourseReportModel courseReportModel)
    {
        _users.Clear();

        foreach (var user in courseReportModel.Users)
        {
            if (user.UserAnswers.Any(answer => answer.Questions.Count(answers => !answers.Correct) > 0))
            {
                var facilitatorUser = new FacilitatorUser(user.UserId, user.FirstName, user.LastName);

                foreach (var answer in user.UserAnswers)
                {
                    foreach (var question in answer.Questions)
                    {
                        if (!question.Correct)
                        {
                            // The index counts question groups, not questions: a miss that matches
                            // a question in the third group is labelled 3.
                            var questionIndex = 1;
                            foreach (var questionGroup in courseReportModel.ReportQuestionGroups)
                            {
                                foreach (var q in questionGroup.ReportQuestions)
                                {
                                    if (q.QuestionId == question.QuestionId)
                                    {
                                        // Inserting at 0 puts later misses first, so each list
                                        // runs in reverse answer order. A question id that matches
                                        // in several groups adds one entry per match.
                                        facilitatorUser.MissedQuestions.Insert(0, CreateMissedQuestion(q, question, questionIndex));
                                    }
                                }
                                questionIndex += 1;
                            }
                        }
                    }
                }
                _users.Add(facilitatorUser);
            }
        }
        // Replaces the collection instead of sorting it in place, which raises a Users change for
        // bindings. Users with 2, 5 and 2 misses come out with the 5 first, then the two 2s
        // ordered by last name and then first name.
        Users = new ObservableCollection<FacilitatorUser>(Users.OrderByDescending(u => u.MissedQuestions.Count).ThenBy(u => u.LastName).ThenBy(u => u.FirstName));
    }

    public string Question => _sisMsg.getMessage("Question");

    public string Answered => _sisMsg.getMessage("answered");

    /// <summary>
    /// With questionIndex 3 and Attempt "2", the label is "&lt;Question&gt; 3.2 - &lt;first point
    /// text&gt;"; Attempt "0" drops the ".2". Points must be non-empty or First throws.
    /// </summary>
    public MissedQuestion CreateMissedQuestion(ReportQuestionModel question, UserAnswerQuestionModel answer, int questionIndex)
    {
        var attemptString = answer.Attempt == "0" ? string.Empty : $".{answer.Attempt}";
        return new MissedQuestion($"{Question} {questionIndex}{attemptString} - {question.Points.First().Text}",
            $"({Answered} {answer.AnswerId})");
    }

    /// <summary>
    /// Keeps active users whose final answer entry ends in an incorrect question, ordered by last
    /// name; users whose Active is null are excluded. Any exception, such as a final entry with no
    /// questions, sets the collection to null.
    /// </summary>
    private void UpdateMissedQuestionSummary(IEnumerable<UserModel> userList)
    {
        try
        {
            MissedLastQuestionUsers = (from user in userList
                                       where user.UserAnswers.Count > 0 && !user.UserAnswers[user.UserAnswers.Count - 1].Questions.Last().Correct && user.Active.HasValue && user.Active.Value
                                       orderby user.LastName
                                       select user).ToObservableCollection();
        }
        catch (Exception)
        {
            MissedLastQuestionUsers = null;
        }
    }

    /// <summary>
    /// Counts active users with Passed true and with Passed false; users whose Passed is null count
    /// in neither. For example, active users true, true, false and null give "2" and "1". The
    /// method then clears Complete on every user in the caller's list.
    /// </summary>
    private void UpdateCourseSummary(List<UserModel> userList)
    {
        try
        {
            UsersPassingTextBlockValueText = (from user in userList
                                              where user.Passed.HasValue && user.Passed.Value && user.Active.HasValue && user.Active.Value
                                              select user).Count().ToString(CultureInfo.InvariantCulture);

            UsersNotPassingTextBlockValueText = (from user in userList
                                                 where user.Passed.HasValue && !user.Passed.Value && user.Active.HasValue && user.Active.Value
                                                 select user).Count().ToString(CultureInfo.InvariantCulture);

            userList.ForEach(user => { user.Complete = false; });
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);

            UsersPassingTextBlockValueText = null;
            UsersNotPassingTextBlockValueText = null;
        }
    }

    /// <summary>
    /// Raises the event first, then closes the child window only if ShowHideControls has opened
    /// one.
    /// </summary>
    public void CloseRealTimeFeedbackView()
    {
        CloseRealTimeFeedbackViewEvent?.Invoke(this, EventArgs.Empty);

        if (_objShowChildWindow != null && _containerProvider != null)
            _objShowChildWindow.CloseChildWindow(_containerProvider);
    }

    /// <summary>
    /// Clears contents instead of replacing the collections. The null checks cover
    /// MissedLastQuestionUsers having been set to null by a failed update.
    /// </summary>
    public void ResetRealTimeFeedback()
    {
        UsersPassingTextBlockValueText = null;
        UsersNotPassingTextBlockValueText = null;

        MissedLastQuestionUsers?.Clear();
        Users?.Clear();
    }

    #endregion   

    #region Private Actions

    /// <summary>
    /// When hidden, opens the authentication window and sets ToggleHideView as the message
    /// service's selected command. When visible, asks for confirmation through a published warning
    /// and acts on the reply.
    /// </summary>
    private void ShowHideControls()
    {
        if (_isVisible == Visibility.Hidden)
        {
            _objShowChildWindow = _containerProvider.Resolve<IShowChildWindow>();
            _objShowChildWindow.InitializeChildWindow(_containerProvider, MessageHeight, MessageWidth, false, WindowStyle.SingleBorderWindow, null, null);

            _sisMsg.SelectedCommand = new DelegateCommand(ToggleHideView);

            var vAuth = _containerProvider.Resolve<IViewAuthentication>();
            // The region manager must contain a region named CPRegionName, or the indexer throws.
            vAuth.LoadAuthentication(_regionManager.Regions["CPRegionName"], _containerProvider, false);

            _objShowChildWindow.SetOwner(this);
            _objShowChildWindow.PopupChildWindow(true);
        }
        else
        {
            // Subscribing before publishing means a reply raised during Publish is still received.
            _eventAggregator.GetEvent<MessageReplyEvent>().Subscribe(HandleHideView);
            _eventAggregator.GetEvent<MessageEvent>().Publish(new Message { CreatedDateTime = DateTime.Now, InformationalMessage = _sisMsg.getMessage("ReEnterPasswordWarning"), MessageBoxButton = MessageBoxButton.OKCancel, MessageBoxImage = MessageBoxImage.Warning });
        }
    }

    /// <summary>
    /// Unsubscribes on the first reply, so each confirmation is handled once. Only OK toggles the
    /// view; any other result leaves it visible.
    /// </summary>
    private void HandleHideView(IMessageReply obj)
    {
        _eventAggregator.GetEvent<MessageReplyEvent>().Unsubscribe(HandleHideView);
        switch (obj.MessageBoxResult)
        {
            case MessageBoxResult.OK:
                ToggleHideView();
                break;
        }
    }

    /// <summary>
    /// Going from visible to hidden only flips the flag. Going from hidden to visible also closes
    /// the authentication window, which ShowHideControls must have created first.
    /// </summary>
    private void ToggleHideView()
    {
        if (_isVisible == Visibility.Visible)
        {
            _isVisible = Visibility.Hidden;
        }
        else
        {
            _isVisible = Visibility.Visible;
            _objShowChildWindow.CloseChildWindow(_containerProvider);
        }
        RaisePropertyChanged("RealTimeFeedbackViewIsVisible");
    }

    #endregion
}

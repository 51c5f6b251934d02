/*
 * Keeps the enrolled users as an observable collection and runs each question for them.
 * AddBIQuestionToUsers adds an answer slot to every user, AddBIAnswerToUser stores a remote's
 * answer, GradeUsersBiAnswer marks it and ScoreUsers sets Passing. For game-show rounds,
 * ResetGameNotAnsweredStatus and StartScoreTimers prepare a question, AddWinToUser counts each
 * user's first answer and GetGameWinner picks the result. Question and try numbers are 1-based
 * indexes into BiAnswerList and QAnswer, and most checks skip inactive users.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using BriraTix.Core.Interface;
using System.Collections.Specialized;
using Prism.Ioc;

namespace BriraTix.Player.Model;

public class EnrolledUserList : ObservableCollection<IEnrolledUser>, IEnrolledUserList
{
	private readonly IMessages _msgFiles;

	public EnrolledUserList(IMessages messages)
	{
		_msgFiles = messages;
	}

	public string PlayerViewBarChartBlueText => _msgFiles.getMessage("PlayerViewBarChartBlueText");

	public void ResetUsersEnrolledData()
	{
		foreach (IEnrolledUser item in this)
		{
			item.ResetUserData();
		}
	}

	/// <summary>
	/// Restarts each active user's stopwatch from zero, so AddWinToUser measures time from this
	/// call.
	/// </summary>
	public void StartScoreTimers()
	{
		foreach (IEnrolledUser activeUser in this.Where((IEnrolledUser user) => user.Active))
		{
			activeUser.SinceLastQuestion.Stop();
			activeUser.SinceLastQuestion.Reset();
			activeUser.SinceLastQuestion.Start();
		}
	}

	/// <summary>
	/// Every user gets a slot, active or not, so BiAnswerList positions stay aligned with question
	/// numbers across users.
	/// </summary>
	public void AddBIQuestionToUsers(int numoffeedbacks, bool graded)
	{
		foreach (IEnrolledUser item in this)
		{
			BiAnswerData answerData = new BiAnswerData(numoffeedbacks, graded);
			item.BiAnswerList.Add(answerData);
		}
	}

	/// <summary>
	/// Takes the first active user on the remote and ignores an unknown remote; question 2, try 1
	/// writes BiAnswerList[1].QAnswer[0].
	/// </summary>
	public void AddBIAnswerToUser(string useranswer, string remotenum, int qnum, int currenttry)
	{
		IEnrolledUser enrolledUser = (from p in this
			where p.Active
			where p.Remote == remotenum
			select p).FirstOrDefault();
		if (enrolledUser != null)
		{
			enrolledUser.BiAnswerList[qnum - 1].QAnswer[currenttry - 1] = useranswer;
		}
	}

	public void GradeUsersBiAnswer(string correctanswer, int qnum, int currenttry, bool lastAttempt, string questionText, bool simulated = false)
	{
		foreach (IEnrolledUser item in this.Where((IEnrolledUser user) => user.Active))
		{
			// A question already correct keeps its state, and CurrentQuestionResponseIsCorrect
			// keeps the value from the earlier grading.
			if (item.BiAnswerList[qnum - 1].IsCorrect)
			{
				continue;
			}
			// An ungraded question counts as correct whatever was answered.
			if (item.BiAnswerList[qnum - 1].QAnswer[currenttry - 1] == correctanswer || !item.BiAnswerList[qnum - 1].IsGraded)
			{
				item.BiAnswerList[qnum - 1].IsCorrect = true;
				item.CurrentQuestionResponseIsCorrect = true;
				continue;
			}
			item.CurrentQuestionResponseIsCorrect = false;
		}
		// Simulated runs skip the refresh; otherwise Reset is raised through the application
		// dispatcher so bound views update on the UI thread.
		if (!simulated)
		{
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
			{
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}));
		}
	}

	public bool AllUsersBIAnswered(int qnum, int currenttry)
	{
		return this.Where((IEnrolledUser user) => user.Active).Cast<EnrolledUser>()
			.Where((EnrolledUser user) => user.Active)
			.All((EnrolledUser user) => !string.IsNullOrEmpty(user.BiAnswerList[qnum - 1].QAnswer[currenttry - 1]));
	}

	public bool CheckIfAllQuestionsAnswered()
	{
		// Every question needs an answer in one of its tries.
		return this.Where((IEnrolledUser user) => user.Active)
			.All((IEnrolledUser user) => user.BiAnswerList.All((IBiAnswerData q) => q.QAnswer.Any((string a) => !string.IsNullOrEmpty(a))));
	}

	public bool AllUsersBIAnsweredCorrect(int qnum, bool remediationPreventionEnabled)
	{
		// With more than one active user and remediation prevention on, only passing users must be
		// correct; All returns true when no user matches.
		if (this.Count((IEnrolledUser p) => p.Active) > 1 && remediationPreventionEnabled)
		{
			return this.Where((IEnrolledUser p) => p.Active && p.Passing).All((IEnrolledUser p) => p.BiAnswerList[qnum - 1].IsCorrect);
		}
		return this.Where((IEnrolledUser p) => p.Active).All((IEnrolledUser p) => p.BiAnswerList[qnum - 1].IsCorrect);
	}

	public bool CourseHasQuestions()
	{
		// First throws if no user is active.
		return this.First((IEnrolledUser p) => p.Active).BiAnswerList.Count > 0;
	}

	public void ScoreUsers()
	{
		foreach (IEnrolledUser item in this)
		{
			if (item.Active)
			{
				item.QuestionSequenceComplete = true;
				// Counts graded questions answered at least once but not correct; with
				// PassThreshold 2, two such misses pass and three fail.
				int num = item.BiAnswerList.Count((IBiAnswerData q) => q.IsGraded && !q.IsCorrect && q.QAnswer.Any((string a) => a != null));
				item.Passing = num <= item.PassThreshold;
			}
		}
		OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
	}

	public void ResetGameNotAnsweredStatus()
	{
		foreach(IEnrolledUser item in this)
		{
			item.GameQuestionNotAnswered = true;
		}
	}

	public IEnrolledUser GetGameWinner()
	{
		List<IEnrolledUser> list = new List<IEnrolledUser>(); // Users tied for the most correct game show answers

		IEnrolledUser winner = null; // This is the game winner
		ICustomLogger logger = Prism.Ioc.ContainerLocator.Container.Resolve<ICustomLogger>();
        IAppState appState = Prism.Ioc.ContainerLocator.Container.Resolve<IAppState>();
		try
		{
			foreach (IEnrolledUser item in this)
			{
				logger.Log($"{item.FirstName} {item.LastName} is {(item.Passing ? "Passing" : "Not Passing")} has {item.GameWins} correct game show answers and a total time of {item.ScoredTime} milliseconds.", Category.Debug, Priority.Low);
				// Only passing users compete unless PlayMode is MOUSE, in any letter case.
				if (item.Passing || appState.PlayMode.Equals("MOUSE", System.StringComparison.InvariantCultureIgnoreCase))
				{
					if (list.Count == 0 || item.GameWins == list.First().GameWins)
					{
						list.Add(item);
					}
					else if (item.GameWins > list.First().GameWins)
					{
						list.Clear();
						list.Add(item);
					}
				}
			}
			// If no user qualified, First throws, the exception is logged and null is returned.
			winner = list.First();
			if (list.Count > 1)
			{
				// Ties on wins go to the lowest ScoredTime: 3 wins at 7000 ms beats 3 wins at 9000
				// ms, and equal times keep the earlier user.
				foreach (IEnrolledUser item in list)
				{
					if (item.ScoredTime < winner.ScoredTime)
					{
						winner = item;
					}
				}
			}
			logger.Log($"The game show winner is {winner.FirstName} {winner.LastName}!", Category.Debug, Priority.Low);
		}
		catch (System.Exception e)
		{
			logger.LogException(e);
		}
		return winner;
	}

	public void AddWinToUser(string remotenum, bool correct)
	{
		try
		{
			IEnrolledUser user = (from p in this
								  where p.Active
								  where p.Remote == remotenum
								  select p).First();
			// Only the first answer after ResetGameNotAnsweredStatus counts, and time is added
			// even when wrong; a missing remote makes First throw, which is ignored.
			if (user.GameQuestionNotAnswered)
			{
				var appState = Prism.Ioc.ContainerLocator.Container.Resolve<IAppState>();
				if (correct)
				{
					if (user.Passing || appState.PlayMode.Equals("MOUSE", System.StringComparison.InvariantCultureIgnoreCase))
					{
						user.GameWins++;
					}
				}
				user.ScoredTime += user.SinceLastQuestion.ElapsedMilliseconds;
				user.SinceLastQuestion.Stop();
				user.SinceLastQuestion.Reset();
				user.GameQuestionNotAnswered = false;
			}
		}
		catch
		{
		}
	}
}

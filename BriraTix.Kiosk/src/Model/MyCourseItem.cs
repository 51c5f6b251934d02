/*
 * Bindable course entry for the user's course list. Its status colour, status text and disabled
 * overlay are computed on each read from the passed, taken and finalized flags and the locale
 * visibility. Each flag setter raises change notification for the computed properties that read
 * it. MyParentCourseItem adds a list of child entries.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using BriraTix.Core.Infrastructure;
using Prism.Ioc;
using BriraTix.Core.Interface;

namespace BriraTix.Kiosk.Model
{
    public class MyCourseItem : ObservableObject
	{
		#region Variables
		const int MaxLength = 60;
		Visibility _courseAvilableVisibility;
		bool _courseFinalized;
		bool _coursePassed;
		bool _courseSelected;
		bool _courseTaken;
		#endregion Variables

		#region Properties
		/// <summary>
		/// Same rule as the other list items: more than 60 characters become the first 60 plus
		/// "...".
		/// </summary>
		public string CourseNameShort
		{
			get
			{
				if (CourseNameFull.Length > MaxLength)
				{
					return CourseNameFull.Substring(0, MaxLength) + "...";
				}
				return CourseNameFull;
			}
		}
		public string CourseNameFull { get; set; }

		/// <summary>
		/// Also notifies the brush and text because both check this flag first.
		/// </summary>
		public bool CoursePassed
		{
			get { return _coursePassed; }
			set
			{
				_coursePassed = value;
				RaisePropertyChanged("CoursePassed");
				RaisePropertyChanged("CourseStatusBrush");
				RaisePropertyChanged("CourseStatusText");
			}
		}

		public bool CourseFinalized
		{
			get { return _courseFinalized; }
			set
			{
				_courseFinalized = value;
				RaisePropertyChanged("CourseFinalized");
				RaisePropertyChanged("CourseDisabledVisibility");
				RaisePropertyChanged("CourseStatusBrush");
			}
		}

		public bool CourseTaken
		{
			get { return _courseTaken; }
			set
			{
				_courseTaken = value;
				RaisePropertyChanged("CourseTaken");
				RaisePropertyChanged("CourseStatusText");
			}
		}

		public bool CourseSelected
		{
			get { return _courseSelected; }
			set
			{
				_courseSelected = value;
				RaisePropertyChanged("CourseSelected");
			}
		}

		public string CourseCode { get; set; }
		public string CourseType { get; set; }

		public Visibility CourseLocaleVisibility { get; set; }
		/// <summary>
		/// Visible only when the locale overlay is visible and the course is finalized; otherwise
		/// Hidden, which keeps its layout space.
		/// </summary>
		public Visibility CourseDisabledVisibility
		{
			get
			{
				if (CourseLocaleVisibility == Visibility.Visible && _courseFinalized)
				{
					return Visibility.Visible;
				}
				return Visibility.Hidden;
			}
		}
		public Visibility CourseAvailableVisibility
		{
			get { return _courseAvilableVisibility; }
			set
			{
				_courseAvilableVisibility = value;
				RaisePropertyChanged("CourseAvailableVisibility");
			}
		}

		/// <summary>
		/// Passed takes precedence over finalized, then the default; a new brush is parsed on each
		/// read.
		/// </summary>
		public Brush CourseStatusBrush
		{
			get
			{
				if (CoursePassed)
				{
					return (Brush) new BrushConverter().ConvertFromString("#FF4caf50");
				}
				if (CourseFinalized)
				{
					return (Brush) new BrushConverter().ConvertFromString("#FFb0bec5");
				}
				return (Brush) new BrushConverter().ConvertFromString("#FF37474f");
			}
		}
		/// <summary>
		/// Uses the static ContainerLocator because this model has no injected container; passed
		/// wins over taken, and neither gives the "Play" message.
		/// </summary>
		public string CourseStatusText
		{
			get
			{
				if (CoursePassed)
					return ContainerLocator.Container.Resolve<IMessages>().getMessage("Complete");
				else if (CourseTaken)
					return ContainerLocator.Container.Resolve<IMessages>().getMessage("InProgress");
				else return ContainerLocator.Container.Resolve<IMessages>().getMessage("Play");
			}
		}

		public string CourseTime { get; set; }
		public string CourseIcon { get; set; }

		public string LearningPlanName { get; set; }
		public string LearningPlanDueDate { get; set; }

		public bool IsSelected { get; set; }
		public List<bool> Results { get; set; } = new List<bool>();
		public int? Priority { get; set; }
		#endregion Properties
	}

	public class MyParentCourseItem : MyCourseItem
	{
		/// <summary>
		/// Not initialised, so this stays null until assigned.
		/// </summary>
		public List<MyCourseItem> ChildrenCourses { get; set; }
	}
}

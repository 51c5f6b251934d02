/*
 * Bindable course entry whose selection flag raises change notification and whose display name is
 * cut down for lists.
 */
using BriraTix.Core.Infrastructure;

namespace BriraTix.Kiosk.Model
{
	public class CourseItem : ObservableObject
	{
		#region Variables
		const int MaxLength = 60;
		bool _courseSelected;
		#endregion Variables

		#region Ctor
		public CourseItem()
		{

		}
		#endregion Ctor

		#region Properties
		/// <summary>
		/// Names over 60 characters keep their first 60 and gain "...", so a 75-character name
		/// shows as 63 characters; a name of exactly 60 is returned whole.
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

		public bool CourseSelected
		{
			get { return _courseSelected; }
			set
			{
				_courseSelected = value;
				RaisePropertyChanged("CourseSelected");
			}
		}

		public string CourseIcon { get; set; }
		public string CourseCode { get; set; }

		public string Type { get; set; }
		#endregion Properties
	}
}

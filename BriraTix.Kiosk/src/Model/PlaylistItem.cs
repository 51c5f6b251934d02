/*
 * Bindable playlist entry with a selection flag that raises change notification and a shortened
 * name for display.
 */
using BriraTix.Core.Infrastructure;

namespace BriraTix.Kiosk.Model
{
	public class PlaylistItem : ObservableObject
	{
		#region Variables
		const int MaxLength = 60;
		bool _playlistSelected;
		#endregion Variables

		#region Ctor
		public PlaylistItem()
		{

		}
		#endregion Ctor

		#region Properties
		/// <summary>
		/// Names over 60 characters become their first 60 plus "...", for example 80 characters
		/// become 63; shorter names are returned as they are.
		/// </summary>
		public string PlaylistNameShort
		{
			get
			{
				if (PlaylistNameFull.Length > MaxLength)
				{
					return PlaylistNameFull.Substring(0, MaxLength) + "...";
				}
				return PlaylistNameFull;
			}
		}
		public string PlaylistNameFull { get; set; }

		public bool PlaylistSelected
		{
			get { return _playlistSelected; }
			set
			{
				_playlistSelected = value;
				RaisePropertyChanged("PlaylistSelected");
			}
		}
		#endregion Properties
	}
}

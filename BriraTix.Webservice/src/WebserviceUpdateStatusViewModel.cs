/*
 * Progress display for background course downloads. It is driven entirely by
 * CourseDownloadStatusEvent messages from the event aggregator. Each message rewrites the
 * position, total, percent and connection flags that the view binds to. The labels are read from
 * IMessages once, in the constructor. A command opens the download file view on demand.
 */
using System.Windows.Input;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using Prism.Events;
using Prism.Ioc;

namespace BriraTix.Webservice;

public class WebserviceUpdateStatusViewModel : ObservableObject, IWebserviceUpdateStatusViewModel
{
	private readonly IContainerProvider _containerProvider;

	private int _downloadIndex;

	private int _downloadCount;

	private double _downloadPercent;

	private bool _isDownloading;

	private bool _isNotConnected;

	private string _of;

	private string _updatingCourses;

	private string _noConnectionMessage;

	private RelayCommand _openDownloadFileViewCommand;

	public bool IsNotConnected
	{
		get
		{
			return _isNotConnected;
		}
		set
		{
			_isNotConnected = value;
			RaisePropertyChanged("IsNotConnected");
		}
	}

	public bool IsDownloading
	{
		get
		{
			return _isDownloading;
		}
		set
		{
			_isDownloading = value;
			RaisePropertyChanged("IsDownloading");
		}
	}

	public double DownloadPercent
	{
		get
		{
			return _downloadPercent;
		}
		set
		{
			_downloadPercent = value;
			RaisePropertyChanged("DownloadPercent");
		}
	}

	public int DownloadCount
	{
		get
		{
			return _downloadCount;
		}
		set
		{
			_downloadCount = value;
			RaisePropertyChanged("DownloadCount");
		}
	}

	public int DownloadIndex
	{
		get
		{
			return _downloadIndex;
		}
		set
		{
			_downloadIndex = value;
			RaisePropertyChanged("DownloadIndex");
		}
	}

	public string NoConnectionMessage
	{
		get
		{
			return _noConnectionMessage;
		}
		set
		{
			_noConnectionMessage = value;
			RaisePropertyChanged("NoConnectionMessage");
		}
	}

	public string Of
	{
		get
		{
			return _of;
		}
		set
		{
			_of = value;
			RaisePropertyChanged("Of");
		}
	}

	public string UpdatingCourses
	{
		get
		{
			return _updatingCourses;
		}
		set
		{
			_updatingCourses = value;
			RaisePropertyChanged("UpdatingCourses");
		}
	}

	/// <summary>
	/// The file view command is resolved from the container on every run rather than cached.
	/// </summary>
	public RelayCommand OpenDownloadFileViewCommand => _openDownloadFileViewCommand ?? (_openDownloadFileViewCommand = new RelayCommand(delegate
	{
		ICommand command = _containerProvider.Resolve<IWebserviceDownloadFileViewCommand>();
		command.Execute(null);
	}));

	public WebserviceUpdateStatusViewModel(IContainerProvider containerProvider, IEventAggregator eventAggregator)
	{
		_containerProvider = containerProvider;
		Of = containerProvider.Resolve<IMessages>().getMessage("of");
		UpdatingCourses = containerProvider.Resolve<IMessages>().getMessage("UpdatingCourses");
		NoConnectionMessage = containerProvider.Resolve<IMessages>().getMessage("UnableUpdateCourses");
		eventAggregator.GetEvent<CourseDownloadStatusEvent>().Subscribe(delegate(CourseDownloadStatus x)
		{
			// A status that reports downloading but has zero progress, zero downloaded and zero
			// total is read as no connection to the server.
			IsNotConnected = x.CurrentCourseProgress == 0.0 && x.DownloadedCount == 0 && x.TotalCount == 0 && x.IsDownloading;
			// This shows the course being fetched, one-based. For example, 3 downloaded of 5 gives
			// "4 of 5".
			DownloadIndex = x.DownloadedCount + 1;
			DownloadCount = x.TotalCount;
			// When every course is done, the index would run one past the total, such as 6 of 5,
			// so it is held at the total.
			if (DownloadIndex > DownloadCount)
			{
				DownloadIndex = DownloadCount;
			}
			IsDownloading = x.IsDownloading;
			// CurrentCourseProgress is a 0–100 percent of the current course, scaled to a fraction
			// of one course. For example, 3 done of 5 with the current course at 40 gives (3 +
			// 0.4) / 5 × 100 = 68.
			DownloadPercent = ((double)x.DownloadedCount + x.CurrentCourseProgress * 0.01) / (double)x.TotalCount * 100.0;
		});
	}
}

/*
 * Binding state for the main webservice download window: title, icon, progress, status image,
 * visibility strings and button labels. The course, category and SOAP text lists are not owned
 * here. Each read fetches a shared named collection from the container, so other code that fills
 * those registrations updates this view. Commands are resolved lazily and cached. IMessages
 * supplies the localized labels.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Alchemy.RestApi.Models;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Webservice;

public class WebserviceViewModel : ObservableObject, IWebserviceViewModel
{
	private readonly IContainerProvider _containerProvider;

	private ICloseWebserviceViewCommand _closeViewCommand;

	private IWebserviceControlPanelViewCommand _webserviceControlPanelViewCommand;

	private IWebserviceDownloadContentViewCommand _webserviceDownloadContentViewCommand;

	/// <summary>
	/// The visibility properties hold WPF Visibility names as strings and all start as "Hidden".
	/// </summary>
	private string _isProgressVisible = "Hidden";

	private bool _subtitle;

	private string _title;

	private string _webServiceIcon;

	private int _progress;

	private string _close;

	private string _buttonVisible = "Hidden";

	private string _statusImage;

	private string _completeImageVisible = "Hidden";

	private string _isContinueVisible = "Hidden";

	private string _webserviceDownloadbtnShowAll;

	private string _webserviceDownloadSubTitle;

	public IMessages MsgFile;

	public BackgroundWorker SimpleBackgroundWorker { get; set; }

	/// <summary>
	/// The setter raises no change notification, so bound views only see the value present when
	/// they read it.
	/// </summary>
	public bool Subtitle
	{
		get
		{
			return _subtitle;
		}
		set
		{
			_subtitle = value;
		}
	}

	public string Title
	{
		get
		{
			return _title;
		}
		set
		{
			_title = value;
			RaisePropertyChanged("Title");
		}
	}

	public string WebServiceIcon
	{
		get
		{
			// With no icon set, the getter falls back to a pack URI for an image in the shell
			// assembly and keeps it.
			return _webServiceIcon ?? (_webServiceIcon = "/BriraTix.Shell;component/Images/Icons-48/download%20icon-48.png");
		}
		set
		{
			_webServiceIcon = value;
			RaisePropertyChanged("WebServiceIcon");
		}
	}

	public string isProgressVisible
	{
		get
		{
			return _isProgressVisible;
		}
		set
		{
			_isProgressVisible = value;
			RaisePropertyChanged("isProgressVisible");
		}
	}

	public int Progress
	{
		get
		{
			return _progress;
		}
		set
		{
			_progress = value;
			RaisePropertyChanged("Progress");
		}
	}

	public string StatusImage
	{
		get
		{
			// Null falls back to "DownloadSuccessImage", and that value is stored for later reads.
			return _statusImage ?? (_statusImage = "DownloadSuccessImage");
		}
		set
		{
			_statusImage = value;
			RaisePropertyChanged("StatusImage");
		}
	}

	/// <summary>
	/// Each read resolves the "LMSsoapInfo" registration again instead of keeping a reference.
	/// </summary>
	public ObservableCollection<string> SoapText => _containerProvider.Resolve<ObservableCollection<string>>("LMSsoapInfo");

	public string CloseButton
	{
		get
		{
			return _close;
		}
		set
		{
			_close = value;
			RaisePropertyChanged("CloseButton");
		}
	}

	public string ButtonVisible
	{
		get
		{
			return _buttonVisible;
		}
		set
		{
			_buttonVisible = value;
			RaisePropertyChanged("ButtonVisible");
		}
	}

	public string CompleteImageVisible
	{
		get
		{
			return _completeImageVisible;
		}
		set
		{
			_completeImageVisible = value;
			RaisePropertyChanged("CompleteImageVisible");
		}
	}

	public string isContinueVisible
	{
		get
		{
			return _isContinueVisible;
		}
		set
		{
			_isContinueVisible = value;
			RaisePropertyChanged("isContinueVisible");
		}
	}

	public ICommand CloseViewCommand
	{
		get
		{
			return _closeViewCommand ?? (_closeViewCommand = _containerProvider.Resolve<ICloseWebserviceViewCommand>());
		}
	}

	/// <summary>
	/// Both download lists come from named container registrations on every read, so they reflect
	/// whatever those shared collections hold at that moment.
	/// </summary>
	public ObservableCollection<IDbCourse> CoursesToDownload => _containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload");

	public ObservableCollection<IDbCategory> CategoriesToDownload => _containerProvider.Resolve<ObservableCollection<IDbCategory>>("CategoriesToDownload");

	public bool ShowDownloadContent { get; set; }

	public string WebserviceDownloadbtnShowAll
	{
		get
		{
			// Depends on MsgFile, which the constructor sets. The label is looked up once and then
			// cached.
			return _webserviceDownloadbtnShowAll ?? (_webserviceDownloadbtnShowAll = MsgFile.getMessage("ShowAll"));
		}
	}

	public ICommand WebserviceDownloadControlPanelViewCommand
	{
		get
		{
			return _webserviceControlPanelViewCommand ?? (_webserviceControlPanelViewCommand = _containerProvider.Resolve<IWebserviceControlPanelViewCommand>());
		}
	}

	public ICommand WebserviceDownloadContentPanelViewCommand
	{
		get
		{
			return _webserviceDownloadContentViewCommand ?? (_webserviceDownloadContentViewCommand = _containerProvider.Resolve<IWebserviceDownloadContentViewCommand>());
		}
	}

	public string WebserviceDownloadSubTitle
	{
		get
		{
			return _webserviceDownloadSubTitle;
		}
		set
		{
			_webserviceDownloadSubTitle = value;
			RaisePropertyChanged("WebserviceDownloadSubTitle");
		}
	}

	public WebserviceViewModel(IContainerProvider containerProvider)
	{
		_containerProvider = containerProvider;
		// MsgFile must be set before CloseButton and WebserviceDownloadbtnShowAll read messages
		// from it.
		MsgFile = containerProvider.Resolve<IMessages>();
		CloseButton = MsgFile.getMessage("Close");
	}
}

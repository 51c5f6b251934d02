/*
 * View-model state for the course download dialog. It holds the users, courses and content check
 * boxes, the message text, and the commands the dialog binds to. Reading or setting
 * LMSAutomaticDownloadValue drives the check boxes through CheckOrUncheckAndEnableOrDisable: when
 * automatic download is on, all three boxes are ticked and locked. The startup auto_sync config
 * value supplies the first value. Each command is resolved from the container the first time it is
 * read and then cached.
 */
using System;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Webservice;

internal class WebserviceDownloadViewModel : ObservableObject, IWebserviceDownloadViewModel
{
	private readonly IContainerProvider _containerProvider;

	private IWebserviceDownloadCloseCommand _webserviceDownloadCloseCommand;

	private IWebserviceDownloadSaveCommand _webserviceDownloadSaveCommand;

	private IWebserviceDownloadControlPanelViewCommand _webserviceDownloadControlPanelViewCommand;

	private string _message = string.Empty;

	/// <summary>
	/// All three download options start ticked and the boxes start enabled, until
	/// LMSAutomaticDownloadValue changes them.
	/// </summary>
	private bool _isDownloadUsersChecked = true;

	private bool _isDownloadCoursesChecked = true;

	private bool _isDownloadContentChecked = true;

	private bool _isChecksEnabled = true;

	private IClickCheckBoxFromOtherControlCommand _clickCheckBoxFromOtherControlCommand;

	private IWebserviceDownloadFileViewCommand _webserviceDownloadFileViewCommand;

	public string Message
	{
		get
		{
			return _message;
		}
		set
		{
			_message = value;
			RaisePropertyChanged("Message");
		}
	}

	public bool IsDownloadUsersChecked
	{
		get
		{
			return _isDownloadUsersChecked;
		}
		set
		{
			_isDownloadUsersChecked = value;
			RaisePropertyChanged("IsDownloadUsersChecked");
		}
	}

	public bool IsDownloadCoursesChecked
	{
		get
		{
			return _isDownloadCoursesChecked;
		}
		set
		{
			_isDownloadCoursesChecked = value;
			RaisePropertyChanged("IsDownloadCoursesChecked");
		}
	}

	public bool IsDownloadContentChecked
	{
		get
		{
			return _isDownloadContentChecked;
		}
		set
		{
			_isDownloadContentChecked = value;
			RaisePropertyChanged("IsDownloadContentChecked");
		}
	}

	/// <summary>
	/// Null means the auto_sync config value has not been read yet, so the first get of
	/// LMSAutomaticDownloadValue goes to the config.
	/// </summary>
	private bool? _lmsAutomaticDownloadValue;

	public bool LMSAutomaticDownloadValue
	{
		get
		{
			if (!_lmsAutomaticDownloadValue.HasValue)
			{
				// Only the exact value "no" turns automatic download off. Any other value,
				// including "No" or a missing value, counts as on and ticks and locks the boxes.
				if (_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//startup//auto_sync") == "no")
				{
					_lmsAutomaticDownloadValue = false;
				}
				else
				{
					_lmsAutomaticDownloadValue = true;
					CheckOrUncheckAndEnableOrDisable(isChecked: true);
				}
				return Convert.ToBoolean(_lmsAutomaticDownloadValue);
			}
			return Convert.ToBoolean(_lmsAutomaticDownloadValue);
		}
		set
		{
			// Setting false unlocks the boxes but keeps their ticks. For example, they stay ticked
			// after turning automatic download off.
			_lmsAutomaticDownloadValue = value;
			CheckOrUncheckAndEnableOrDisable(value);
			RaisePropertyChanged("LMSAutomaticDownloadValue");
		}
	}

	public bool IsChecksEnabled
	{
		get
		{
			return _isChecksEnabled;
		}
		set
		{
			_isChecksEnabled = value;
			RaisePropertyChanged("IsChecksEnabled");
		}
	}

	public ICommand ClickCheckBoxFromOtherControlCommand
	{
		get
		{
			// The first read resolves the command from the container and stores it, so the view
			// always binds to the same instance.
			return _clickCheckBoxFromOtherControlCommand ?? (_clickCheckBoxFromOtherControlCommand = _containerProvider.Resolve<IClickCheckBoxFromOtherControlCommand>());
		}
	}

	public ICommand WebserviceDownloadCloseCommand
	{
		get
		{
			return _webserviceDownloadCloseCommand ?? (_webserviceDownloadCloseCommand = _containerProvider.Resolve<IWebserviceDownloadCloseCommand>());
		}
	}

	public ICommand WebserviceDownloadSaveCommand
	{
		get
		{
			return _webserviceDownloadSaveCommand ?? (_webserviceDownloadSaveCommand = _containerProvider.Resolve<IWebserviceDownloadSaveCommand>());
		}
	}

	public ICommand WebserviceDownloadControlPanelViewCommand
	{
		get
		{
			return _webserviceDownloadControlPanelViewCommand ?? (_webserviceDownloadControlPanelViewCommand = _containerProvider.Resolve<IWebserviceDownloadControlPanelViewCommand>());
		}
	}

	public ICommand WebserviceDownloadFileViewCommand
	{
		get
		{
			return _webserviceDownloadFileViewCommand ?? (_webserviceDownloadFileViewCommand = _containerProvider.Resolve<IWebserviceDownloadFileViewCommand>());
		}
	}

	public WebserviceDownloadViewModel(IContainerProvider containerProvider)
	{
		_containerProvider = containerProvider;
	}

	/// <summary>
	/// True ticks all three boxes and disables them. False leaves the ticks as they are and only
	/// enables the boxes, so the user can choose again.
	/// </summary>
	private void CheckOrUncheckAndEnableOrDisable(bool isChecked)
	{
		if (isChecked)
		{
			IsDownloadContentChecked = isChecked;
			IsDownloadCoursesChecked = isChecked;
			IsDownloadUsersChecked = isChecked;
		}
		if (isChecked)
		{
			IsChecksEnabled = false;
		}
		else
		{
			IsChecksEnabled = true;
		}
	}
}

/*
 * Decides, when Internet is first read, whether the LMS server can be reached, then starts the
 * startup download flow. The Internet getter can skip the probe for an untouched default
 * configuration or a required but missing facilitator login. Otherwise it probes once through
 * CheckNetConnectivity and caches the result. CheckNetConnectivity records isProxyConnected and
 * isRemoteServer. AutomaticDownload then uses those flags together with the cached result.
 * Depending on the startup config, it runs a download, opens the download or proxy authentication
 * view, shows a warning, or hands off to IAutomaticCourseUpdates. The download queue is started
 * after that decision.
 */
using System;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Webservice;

public class WebserviceWeldaRexStatusViewModel : ObservableObject, IWebserviceWeldaRexStatusViewModel
{
	private readonly ICustomLogger _customLogger;

	private readonly IMessages _msgFile;

	private readonly ISimpleSoap _simpleSoap;

	private string _automaticDownloadErrorMessage;

	private IFacilitatorLoginSetupViewCommand _facilitatorLoginSetupViewCommand;

	private bool? _internet;

	private IQuatetroConfig _sisConfig;

	private ITokenManager _tokenManager;

	private string _webserviceProxyAuthenticationErrorMessage;

	private string _webserviceRemoteServerException;

	/// <summary>
	/// True only until the first read of Internet with default URLs. That read returns without
	/// probing and clears the flag.
	/// </summary>
	private bool firstCheckDefaultConfig;

	private readonly IContainerProvider _containerProvider;

	public bool LmsConnected { get; set; }

	public string WebserviceProxyAuthenticationErrorMessage => _webserviceProxyAuthenticationErrorMessage ?? (_webserviceProxyAuthenticationErrorMessage = _msgFile.getMessage("ProxyAuthenticationErrorMessage"));

	public string WebserviceRemoteServerException => _webserviceRemoteServerException ?? (_webserviceRemoteServerException = _msgFile.getMessage("RemoteServerException"));

	public string AutomaticDownloadErrorMessage => _automaticDownloadErrorMessage ?? (_automaticDownloadErrorMessage = _msgFile.getMessage("AutoDownloadErrorMessage"));

	public bool isProxyConnected { get; private set; }

	public bool isRemoteServer { get; private set; }

	public bool? Internet
	{
		get
		{
			// All three webservice URLs must still hold their default values for the first-read
			// shortcut below to apply.
			bool isDefaultLmsUrl = _sisConfig.getConfigValue("//webservices//lms_url") == "www.lms-portal.example";
			bool isDefaultUrl = _sisConfig.getConfigValue("//webservices//url") == "www.lms-portal.example/quatetro/plugins/quatetro/public/quatetro_webservices.php";
			string restUrl = _sisConfig.getConfigValue("//webservices//rest_url")?.Trim();
			bool isDefaultRestUrl = string.Equals(restUrl, "www.lms-portal.example/clientname/", StringComparison.OrdinalIgnoreCase) || string.Equals(restUrl, "www.lms-portal.example/quatetro/", StringComparison.OrdinalIgnoreCase);
			// On the first read with default URLs, the getter returns the cached value, which is
			// null at that point, without probing. Later reads fall through to the normal checks.
			if (isDefaultLmsUrl && isDefaultUrl && isDefaultRestUrl && firstCheckDefaultConfig)
			{
				firstCheckDefaultConfig = false;
				return _internet;
			}
			string requiresLoginValue = _sisConfig.getConfigValue("//settings//player_requires_facilitator_login");
			bool requiresLogin = false;
			// bool.TryParse accepts only "true" or "false", ignoring case. A value such as "yes"
			// leaves requiresLogin false and does not block the probe.
			if (!_tokenManager.GetIsSignedIn() && bool.TryParse(requiresLoginValue, out requiresLogin) && requiresLogin)
			{
				return _internet;
			}
			// Once a result is cached, later reads return it without probing again. Setting
			// Internet to null through the setter makes the next read probe again.
			if (_internet.HasValue)
			{
				return _internet;
			}
			_internet = CheckNetConnectivity();
			// After a language change, the queue restarts without AutomaticDownload. In
			// self-service mode, neither step runs.
			if (_containerProvider.Resolve<IUserSettings>().GetIsLanguageChanged())
			{
				_containerProvider.Resolve<IDownloadQueue>().Start();
			}
			else if (!_containerProvider.Resolve<IUserSettings>().GetIsLanguageChanged() && _sisConfig.getConfigValue("//training_module//selfservice_mode") != "yes")
			{
				AutomaticDownload();
				_containerProvider.Resolve<IDownloadQueue>().Start();
			}
			return _internet;
		}
		set
		{
			_internet = value;
			RaisePropertyChanged("Internet");
		}
	}

	public WebserviceWeldaRexStatusViewModel(IContainerProvider containerProvider)
	{
		_containerProvider = containerProvider;
		_msgFile = containerProvider.Resolve<IMessages>();
		_simpleSoap = containerProvider.Resolve<ISimpleSoap>("WS");
		_sisConfig = containerProvider.Resolve<IQuatetroConfig>();
		_customLogger = containerProvider.Resolve<ICustomLogger>();
		_tokenManager = containerProvider.Resolve<ITokenManager>();
		_facilitatorLoginSetupViewCommand = containerProvider.Resolve<IFacilitatorLoginSetupViewCommand>();
		firstCheckDefaultConfig = true;
	}

	public bool CheckNetConnectivity()
	{
		Uri requestUri;
		try
		{
			// An invalid protocol or URL is logged and reported as offline, before any request is
			// made.
			requestUri = new Uri(_simpleSoap.Protocol + "://" + _simpleSoap.Url);
		}
		catch (Exception ex)
		{
			_customLogger.LogExceptionMessage(ex);
			return false;
		}
		System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(requestUri);
		// This changes the connection limit for the whole process, not just this request.
		System.Net.ServicePointManager.DefaultConnectionLimit = 40;
		request.Method = "POST";
		request.ContentLength = 0L;
		_sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
		System.Net.WebProxy proxy = new System.Net.WebProxy();
		// A proxy is configured only when both host and port are non-empty. Otherwise the request
		// keeps its default proxy.
		if (_simpleSoap.Proxy != "" && _simpleSoap.ProxyPort != "")
		{
			Uri address = new Uri("http://" + _simpleSoap.Proxy + ":" + _simpleSoap.ProxyPort);
			proxy.Address = address;
			proxy.Credentials = new System.Net.NetworkCredential(_simpleSoap.ProxyUserID, _simpleSoap.ProxyPassword);
			request.Proxy = proxy;
		}
		try
		{
			// Proxy credentials are set on whichever proxy the request ended up with, configured
			// or default.
			request.Proxy.Credentials = new System.Net.NetworkCredential(_simpleSoap.ProxyUserID, _simpleSoap.ProxyPassword);
			System.Net.HttpWebResponse httpWebResponse = (System.Net.HttpWebResponse)request.GetResponse();
			// Success sets all three flags to true. The response is closed only after they are
			// set.
			_sisConfig.IsConnectedToInternet = true;
			isProxyConnected = true;
			isRemoteServer = true;
			httpWebResponse.Close();
			return true;
		}
		catch (System.Net.WebException ex2)
		{
			_customLogger.LogException(ex2);
			_sisConfig.IsConnectedToInternet = false;
			// The status code is found by searching the exception message for "407". That case is
			// read as a reachable server whose proxy needs authentication.
			if (ex2.Message.Contains("407"))
			{
				isProxyConnected = false;
				isRemoteServer = true;
			}
			else
			{
				// Failures other than 407 and ConnectFailure return false but keep
				// isProxyConnected and isRemoteServer from any earlier probe.
				if (ex2.Status != System.Net.WebExceptionStatus.ConnectFailure)
				{
					return false;
				}
				isProxyConnected = false;
				isRemoteServer = false;
			}
			return false;
		}
		catch (Exception exception)
		{
			_customLogger.LogException(exception);
			return false;
		}
	}

	public void AutomaticDownload()
	{
		try
		{
			IWebserviceProxyAuthenticationViewCommand proxyAuthenticationCommand = _containerProvider.Resolve<IWebserviceProxyAuthenticationViewCommand>();
			IWebserviceViewModel webserviceViewModel = _containerProvider.Resolve<IWebserviceViewModel>();
			// auto_sync_required is checked before auto_sync. A null config value makes ToLower
			// throw, and the catch at the end logs that.
			if (_sisConfig.getConfigValue("//startup//auto_sync_required").ToLower() == "yes")
			{
				ICommand downloadCommand = _containerProvider.Resolve<IDownloadCoursesAndUsersCommand>();
				// Convert.ToBoolean treats a null _internet as false, so an unknown result follows
				// the offline branches.
				if (Convert.ToBoolean(_internet))
				{
					if (isProxyConnected && isRemoteServer)
					{
						// The mandatory download runs straight away, with no dialog. It is marked
						// as the startup download.
						webserviceViewModel.ShowDownloadContent = true;
						_containerProvider.Resolve<IAutomaticCourseUpdates>().StartUpDownloadsExecuted = true;
						downloadCommand.Execute(null);
					}
				}
				else if ((!string.IsNullOrEmpty(_simpleSoap.Proxy) && !string.IsNullOrEmpty(_simpleSoap.ProxyUserID) && string.IsNullOrEmpty(_simpleSoap.ProxyPassword)) || (string.IsNullOrEmpty(_simpleSoap.ProxyUserID) && !string.IsNullOrEmpty(_simpleSoap.ProxyPassword)))
				{
					// Offline with incomplete proxy credentials means a proxy user without a
					// password, or a password without a user. In that case the download command is
					// stored on _simpleSoap as InvokingCommand before the proxy authentication
					// view opens.
					webserviceViewModel.ShowDownloadContent = true;
					_simpleSoap.InvokingCommand = downloadCommand;
					proxyAuthenticationCommand.Execute(null);
				}
				else if (!isProxyConnected && isRemoteServer)
				{
					// The same hand-off applies when the last probe got a proxy 407.
					webserviceViewModel.ShowDownloadContent = true;
					_simpleSoap.InvokingCommand = downloadCommand;
					proxyAuthenticationCommand.Execute(null);
				}
			}
			else if (_sisConfig.getConfigValue("//startup//auto_sync").ToLower() == "yes")
			{
				// Optional sync opens the download view instead of downloading directly, so the
				// user can choose what to fetch.
				ICommand downloadViewCommand = _containerProvider.Resolve<IWebserviceDownloadViewCommand>();
				if (Convert.ToBoolean(_internet))
				{
					if (isProxyConnected && isRemoteServer)
					{
						downloadViewCommand.Execute(null);
					}
					else if (!isProxyConnected && isRemoteServer)
					{
						proxyAuthenticationCommand.Execute(null);
					}
					else if (!isRemoteServer)
					{
						// The server could not be reached, so a high-priority warning box is shown
						// instead of a dialog.
						_customLogger.LogMessageBox(AutomaticDownloadErrorMessage, Category.Warn, Priority.High);
					}
				}
				else if ((!string.IsNullOrEmpty(_simpleSoap.Proxy) && !string.IsNullOrEmpty(_simpleSoap.ProxyUserID) && string.IsNullOrEmpty(_simpleSoap.ProxyPassword)) || (string.IsNullOrEmpty(_simpleSoap.ProxyUserID) && !string.IsNullOrEmpty(_simpleSoap.ProxyPassword)))
				{
					webserviceViewModel.ShowDownloadContent = true;
					_simpleSoap.InvokingCommand = downloadViewCommand;
					proxyAuthenticationCommand.Execute(null);
				}
				else if (!isProxyConnected && isRemoteServer)
				{
					webserviceViewModel.ShowDownloadContent = true;
					_simpleSoap.InvokingCommand = downloadViewCommand;
					proxyAuthenticationCommand.Execute(null);
				}
				else
				{
					// Offline with no proxy cause to fix, so a warning is shown and no download
					// view opens.
					_customLogger.LogMessageBox(AutomaticDownloadErrorMessage, Category.Warn, Priority.High);
				}
			}
			else
			{
				// With neither sync setting at "yes", automatic course downloads are left to
				// IAutomaticCourseUpdates.
				_containerProvider.Resolve<IAutomaticCourseUpdates>().ExecuteAutomaticCourseDownloads = true;
			}
		}
		catch (Exception exception)
		{
			// Any failure here, including container resolution, is logged and swallowed. The
			// Internet getter still starts the queue afterwards.
			_customLogger.LogException(exception);
		}
	}
}

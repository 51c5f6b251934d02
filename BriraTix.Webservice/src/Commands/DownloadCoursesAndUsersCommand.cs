/*
 * Runs a user-and-course synchronisation with a remote SOAP web service from a WPF command.
 * Execute first checks whether course downloads are already running and offers to stop them, or
 * waits for an automatic update window to finish. Otherwise ShowDownloadDialog checks the proxy
 * settings and opens a child window, and RunDownload starts a BackgroundWorker. The worker runs
 * the player checks, uploads users, downloads and stores the user list, then downloads courses,
 * sending progress through ReportProgress into UpdateProgress, which appends lines to the shared
 * "LMSsoapInfo" collection. The shared _isDownloadSuccess flag is reset per dialog and lowered by
 * failing steps, and it decides the final status image and message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Webservice.View;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice.Commands
{
    /// <summary>
    /// Implements ICommand so it can be bound directly; when proxy credentials must be gathered
    /// first, the container's instance of this command is stored on the SOAP client as its
    /// InvokingCommand.
    /// </summary>
    public class DownloadCoursesAndUsersCommand : IDownloadCoursesAndUsersCommand, ICommand
    {
        /// <summary>
        /// Resource keys assigned to StatusImage; the finally block of DoWork picks one of them
        /// from _isDownloadSuccess.
        /// </summary>
        private const string DownloadSuccessImage = "DownloadSuccessImage";
        private const string DownloadFailedImage = "DownloadFailedImage";
        private readonly ICustomLogger _customLogger;
        private readonly IWebserviceWeldaRexStatusViewModel _lmsStatusVm;
        private readonly IRegionManager _regionManager;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IMessages _sisMsg;
        private readonly IQuatetroRegistry _sisReg;
        private readonly IContainerProvider _containerProvider;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly IUploadUsers _uploadUsers;
        private readonly IWebserviceDownloadViewModel _webDownloadViewModel;
        private readonly IWebserviceViewModel _webViewModel;
        private readonly ISimpleSoap _ws;
        public ICommand Icommandbutton;
        /// <summary>
        /// When true, DoWork skips the user and course steps; only HandleAutoDownloadComplete sets
        /// it, and ShowDownloadDialog clears it.
        /// </summary>
        private bool _canUseAutomaticRestData;
        /// <summary>
        /// Created lazily by RunDownload and kept for later runs, so its event handlers are
        /// attached only once.
        /// </summary>
        private BackgroundWorker _backgroundWorker;
        private readonly IDownloadCourses _downloadCourses;
        private string _downloadUserandCoursesText;
        /// <summary>
        /// Success of the current run: it starts true, ShowDownloadDialog resets it, and failing
        /// steps clear it. HandleAutoDownloadComplete is the one place that overwrites it with an
        /// outside result.
        /// </summary>
        private bool _isDownloadSuccess = true;
        /// <summary>
        /// The child window held by IMessages; it is read again in UpdateProgress and
        /// RunWorkerCompleted rather than trusted from the last read.
        /// </summary>
        private Window _objChildWindow;
        private CloseButtonHider _objHideorShowCloseButton;
        private readonly IUpdaterTask _updaterTask;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// When it holds a token, RunWorkerCompleted unsubscribes it from DownloadingPlayerEvent
        /// and resets it to null.
        /// </summary>
        private SubscriptionToken _downloadingPlayerEventSubscriptionToken;
        private IGetFacilitatorLoginTunableCommand _facilitatorLoginTunableCommand;

        /// <summary>
        /// Stores the injected services and resolves the rest from the container, including the
        /// SOAP client registered under the name "WS". It also sets the shared web view model's
        /// title, subtitle and status image before any run.
        /// </summary>
        public DownloadCoursesAndUsersCommand(IContainerProvider containerProvider, IWebserviceViewModel webViewModel,
            IWebserviceDownloadViewModel webDownloadViewModel, IRegionManager rm, IUploadUsers uploadUsers,
            IDownloadCourses downloadCourses, IUpdaterTask updaterTask, IEventAggregator eventAggregator,
            IGetFacilitatorLoginTunableCommand facilitatorLoginTunableCommand, IQuatetroConfig quatetroConfig)
        {
            _containerProvider = containerProvider;
            _webViewModel = webViewModel;
            _webDownloadViewModel = webDownloadViewModel;
            _regionManager = rm;
            _quatetroConfig = quatetroConfig;
            _uploadUsers = uploadUsers;
            _downloadCourses = downloadCourses;
            _sisReg = _containerProvider.Resolve<IQuatetroRegistry>();
            // _sisConfig comes from the container while _quatetroConfig comes from the constructor
            // argument; DoWork reads only _quatetroConfig.
            _sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            _sisMsg = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _ws = _containerProvider.Resolve<ISimpleSoap>("WS");
            _lmsStatusVm = _containerProvider.Resolve<IWebserviceWeldaRexStatusViewModel>();
            // Reading DownloadUserandCoursesText triggers its lazy message lookup, which needs
            // _sisMsg, resolved a few lines above.
            _webViewModel.Title = DownloadUserandCoursesText;
            _webViewModel.WebserviceDownloadSubTitle = _sisMsg.getMessage("CheckingManager");
            _webViewModel.StatusImage = DownloadSuccessImage;
            _updaterTask = updaterTask;
            _eventAggregator = eventAggregator;
            _facilitatorLoginTunableCommand = facilitatorLoginTunableCommand;
        }

        /// <summary>
        /// Looks up the "Download" message once and caches it; a null result is looked up again on
        /// the next read.
        /// </summary>
        private string DownloadUserandCoursesText =>
            _downloadUserandCoursesText ?? (_downloadUserandCoursesText = _sisMsg.getMessage("Download"));

        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Has three paths: a running course download leads to a message box, an automatic update
        /// in progress makes the run wait for its events, and otherwise the worker starts at once.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        public void Execute(object param)
        {
            try
            {
                // The message box is asynchronous: Execute returns at once and OnCompleteAction
                // decides later whether to start.
                if (_downloadCourses.IsDownloadingCourses())
                {
                    var messages = _containerProvider.Resolve<IMessages>();
                    var downloadQueue = _containerProvider.Resolve<IDownloadQueue>();
                    _eventAggregator.GetEvent<MessageBoxEvent>().Publish(new MessageBoxEventParameters()
                    {
                        WindowTitle = messages.getMessage("DownloadsInProgress"),
                        MessageText = messages.getMessage("StopCoursesOrTryAgain"),
                        ButtonDefs = new Dictionary<string, CustomMessageBoxResult>()
                        {
                            {
                                messages.getMessage("StopCourses"),
                                CustomMessageBoxResult.FirstButton
                            },
                            {
                                messages.getMessage("TryAgainLaterDownloads"), CustomMessageBoxResult.SecondButton
                            }
                        },
                        OnCompleteAction = (result) =>
                        {
                            // Only the "StopCourses" button stops the queue and the course
                            // downloads and then starts the worker directly, without
                            // ShowDownloadDialog; any other result does nothing.
                            if (result == CustomMessageBoxResult.FirstButton)
                            {
                                downloadQueue.Stop();
                                _downloadCourses.StopDownloads();
                                RunDownload();
                            }
                        }
                    });
                    return;
                }

                // A false result means the proxy authentication view was opened instead, so this
                // call ends here.
                if (!ShowDownloadDialog()) return;
                // Both subscriptions are removed by HandleAutoDownloadComplete, which then starts
                // the worker itself.
                if (_containerProvider.Resolve<IAutomaticCourseUpdates>().AutoDownloadWindowInProgress)
                {
                    // A value of 1 moves the bar off zero while the automatic update is still
                    // running.
                    UpdateProgress(1, _sisMsg.getMessage("WaitingForAutomaticCourseUpdates"));
                    _eventAggregator.GetEvent<AutomaticDownloadEvent>().Subscribe(HandleAutoDownloadComplete);
                    _eventAggregator.GetEvent<AutomaticDownloadProgressEvent>()
                        .Subscribe(HandleAutoDownloadProgressUpdate);
                }
                else
                {
                    RunDownload();
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Returns false and opens the proxy authentication view when the proxy credentials are
        /// half filled or a remote server's proxy is not connected. Otherwise it resets the run
        /// state, shows WebserviceView in a child window and returns true.
        /// </summary>
        private bool ShowDownloadDialog()
        {
            _webViewModel.WebserviceDownloadSubTitle = _sisMsg.getMessage("CheckingManager");
            // && binds tighter than ||, so this reads as (proxy set, user set, password empty) or
            // (user empty, password set). For example, proxy "p", user "u" and password "" match
            // the first half, and user "" with password "x" matches the second whatever the proxy
            // is.
            if (!string.IsNullOrEmpty(_ws.Proxy) && !string.IsNullOrEmpty(_ws.ProxyUserID) &&
                string.IsNullOrEmpty(_ws.ProxyPassword) ||
                string.IsNullOrEmpty(_ws.ProxyUserID) && !string.IsNullOrEmpty(_ws.ProxyPassword))
            {
                _ws.InvokingCommand = _containerProvider.Resolve<IDownloadCoursesAndUsersCommand>();
                _containerProvider.Resolve<IWebserviceProxyAuthenticationViewCommand>().Execute(null);
                return false;
            }

            // CheckNetConnectivity runs before isRemoteServer and isProxyConnected are read, so
            // the check uses current values.
            _lmsStatusVm.CheckNetConnectivity();
            if (_lmsStatusVm.isRemoteServer && !_lmsStatusVm.isProxyConnected)
            {
                _ws.InvokingCommand = _containerProvider.Resolve<IDownloadCoursesAndUsersCommand>();
                _containerProvider.Resolve<IWebserviceProxyAuthenticationViewCommand>().Execute(null);
                return false;
            }

            // Each dialog starts a run that counts as successful and that runs the user and course
            // steps.
            _isDownloadSuccess = true;
            _canUseAutomaticRestData = false;
            _webViewModel.WebServiceIcon =
                "/BriraTix.Shell;component/Images/Icons-48/download%20icon-48.png";
            _webViewModel.StatusImage = DownloadSuccessImage;
            var showchildwindowCommand = _containerProvider.Resolve<IShowChildWindow>();
            // InitializeChildWindow must come before PopupChildWindow; the region's view is
            // replaced in between, so the popup opens on WebserviceView.
            showchildwindowCommand.InitializeChildWindow(_containerProvider, 400, 400, true, WindowStyle.SingleBorderWindow);
            var CPRegion = _regionManager.Regions["CPRegionName"];
            var view = _containerProvider.Resolve<WebserviceView>();
            // Only the first existing view is removed before the new one is added.
            if (CPRegion.Views.Any())
                CPRegion.Remove(CPRegion.Views.First());

            CPRegion.Add(view);
            showchildwindowCommand.PopupChildWindow(false);
            // Empties the named status-line collection so the new run's log starts blank;
            // UpdateProgress appends to the same named instance.
            var soapInfo = _containerProvider.Resolve<ObservableCollection<string>>("LMSsoapInfo");
            if (soapInfo.Any())
            {
                soapInfo.Clear();
            }

            // Hides the completion controls while progress shows; RunWorkerCompleted shows them
            // again when the worker ends without error or cancellation.
            _webViewModel.ButtonVisible = "Hidden";
            _webViewModel.CompleteImageVisible = "Hidden";
            _webViewModel.isContinueVisible = "Hidden";
            if (_containerProvider.Resolve<IWebserviceDownloadViewModel>().IsDownloadContentChecked)
                _containerProvider.Resolve<IWebserviceViewModel>().ShowDownloadContent = true;
            _webViewModel.isProgressVisible = "Visible";
            // The child window is read only after PopupChildWindow above has shown it.
            _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
            if (_objChildWindow != null)
            {
                _objChildWindow.Closed += objChildWindow_Closed;
                // Hiding the close button is queued on the window's dispatcher; the finally block
                // of DoWork queues Show the same way.
                _objChildWindow?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _objHideorShowCloseButton = new CloseButtonHider(_objChildWindow);
                    _objHideorShowCloseButton.Hide();
                }));
            }
            return true;
        }

        /// <summary>
        /// Turns automatic course downloads off for the run, and RunWorkerCompleted turns them back
        /// on. If the worker is still busy, RunWorkerAsync throws InvalidOperationException, which
        /// is caught and logged here.
        /// </summary>
        public void RunDownload()
        {
            try
            {
                _containerProvider.Resolve<IAutomaticCourseUpdates>().ExecuteAutomaticCourseDownloads = false;
                _backgroundWorker ??= CreateBackGroundWorker();
                _backgroundWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// WorkerReportsProgress must be true, or each ReportProgress call in this class would
        /// throw InvalidOperationException.
        /// </summary>
        private BackgroundWorker CreateBackGroundWorker()
        {
            var bw = new BackgroundWorker();
            bw.DoWork += _backgroundWorker_DoWork;
            bw.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
            bw.ProgressChanged += _backgroundWorker1_ProgressChanged;
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            return bw;
        }

        /// <summary>
        /// Sends no text, so UserState is null and UpdateProgress sets the bar to 1 and appends an
        /// empty line.
        /// </summary>
        private void CheckForPlayerUpdates()
        {
            _backgroundWorker.ReportProgress(1);
        }

        /// <summary>
        /// GetCourses gets the shared worker by reference; on an exception the run is marked failed
        /// and 100 is reported with the failure text.
        /// </summary>
        private void CheckForNewCourses()
        {
            try
            {
                // Combined with the earlier steps' result, so a failed learner step stays a failure.
                _isDownloadSuccess &= _downloadCourses.GetCourses(ref _backgroundWorker);
            }
            catch (Exception ex)
            {
                _isDownloadSuccess = false;
                _customLogger.LogException(ex);
                _backgroundWorker.ReportProgress(100,
                    _sisMsg.getMessage("StatusProblem") + "\n" + _sisMsg.getMessage("DownloadFailed") + "\n");
            }
        }

        /// <summary>
        /// Uploads the local users before downloading the list in UserHandle; any exception marks
        /// the run failed and reports 60 with the failure text.
        /// </summary>
        private void CheckForNewUsers()
        {
            try
            {
                _backgroundWorker.ReportProgress(5, Environment.NewLine + _sisMsg.getMessage("UploadingNewUsers") + Environment.NewLine);
                _uploadUsers.Upload();
                UserHandle();
            }
            catch (Exception ex)
            {
                _isDownloadSuccess = false;
                _customLogger.LogException(ex);
                _backgroundWorker.ReportProgress(60,
                    _sisMsg.getMessage("StatusProblem") + "\n" + _sisMsg.getMessage("DownloadFailed") + "\n");
            }
        }

        /// <summary>
        /// A failure here is logged and reported but does not clear _isDownloadSuccess, so a
        /// content player problem alone still ends with the success status.
        /// </summary>
        private void CheckForContentPlayerUpdates()
        {
            try
            {
                _backgroundWorker.ReportProgress(3, _sisMsg.getMessage("CheckingForUpdatedCoursePlayer"));
                var downloadContentPlayer = _containerProvider.Resolve<IDownloadContentPlayer>();
                downloadContentPlayer.GetContentPlayer(ref _backgroundWorker);
            }
            catch (Exception ex)
            {
                _customLogger.Log("Error during Content Player Update",
                    Category.Warn, Priority.Medium);
                _customLogger.LogException(ex);
                _backgroundWorker.ReportProgress(40,
                    _sisMsg.getMessage("StatusProblem") + "\n" + _sisMsg.getMessage("DownloadFailed") + "\n");
            }
        }

        /// <summary>
        /// Runs on a worker thread and takes the steps in a fixed order: player check, content
        /// player, users, then courses. Its finally block always reports the final status and
        /// queues the close button's return, even after an exception.
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _customLogger.Log("QUATETRO tracker -- Beginning courses and users update", Category.Info, Priority.High,
                GetType());
            try
            {
                #region 1. Player update check

                // The comparison ignores case. A missing value reads as empty, so the check is
                // skipped and the other steps still run.
                if (_quatetroConfig.getConfigValue("//startup//update_notify").ToLower().Equals("yes"))
                {
                    CheckForPlayerUpdates();
                }

                CheckForContentPlayerUpdates();

                #endregion

                // Set by HandleAutoDownloadComplete for the run that waited for it, so that run
                // only repeats the player checks. The success flag then comes from the automatic
                // result.
                if (!_canUseAutomaticRestData)
                {
                    // 2. User list download / upload
                    CheckForNewUsers();

                    // 3. Course list download
                    CheckForNewCourses();
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
            finally
            {
                _customLogger.Log("QUATETRO tracker -- Finalizing courses and users update", Category.Info,
                    Priority.High, GetType());
                // Ends with 100 and "SyncStatusComplete" on success, or 0 and "FailedStatus" on
                // failure.
                if (_isDownloadSuccess)
                {
                    _webViewModel.StatusImage = DownloadSuccessImage;
                    _backgroundWorker.ReportProgress(100, _sisMsg.getMessage("SyncStatusComplete"));
                }
                else
                {
                    _webViewModel.StatusImage = DownloadFailedImage;
                    _backgroundWorker.ReportProgress(0, _sisMsg.getMessage("FailedStatus"));
                }

                if (_objChildWindow != null)
                    _objChildWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _objHideorShowCloseButton?.Show();
                    }));
            }
        }

        /// <summary>
        /// Forwards the automatic update's percent and status to the dialog the same way as worker
        /// progress.
        /// </summary>
        private void HandleAutoDownloadProgressUpdate(AutomaticDownloadProgressEventArgs progressEvent)
        {
            UpdateProgress(progressEvent.Percent, progressEvent.Status);
        }

        /// <summary>
        /// Unsubscribes both handlers so later automatic events no longer reach this instance, then
        /// reruns the worker. With _canUseAutomaticRestData now true, that run repeats only the
        /// player checks.
        /// </summary>
        private void HandleAutoDownloadComplete(bool success)
        {
            _canUseAutomaticRestData = true;
            _isDownloadSuccess = success;
            _eventAggregator.GetEvent<AutomaticDownloadEvent>().Unsubscribe(HandleAutoDownloadComplete);
            _eventAggregator.GetEvent<AutomaticDownloadProgressEvent>().Unsubscribe(HandleAutoDownloadProgressUpdate);
            if (_isDownloadSuccess)
            {
                // Resets the bar to 0 before the worker's own reports begin.
                UpdateProgress(0, _sisMsg.getMessage("StatusOK"));
            }
            else
            {
                UpdateProgress(0, _sisMsg.getMessage("DownloadFailed"));
            }

            RunDownload();
        }

        /// <summary>
        /// Disposes the worker and clears the shared view model's progress, log text, title and
        /// icon when the child window closes.
        /// </summary>
        private void objChildWindow_Closed(object sender, EventArgs e)
        {
            if (_backgroundWorker != null)
                _backgroundWorker.Dispose();
            _webViewModel.Progress = 0;
            _webViewModel.SoapText.Clear();
            _webViewModel.Title = string.Empty;
            _webViewModel.WebServiceIcon = string.Empty;
            _webViewModel.isProgressVisible = "Hidden";
        }

        /// <summary>
        /// BackgroundWorker raises this through the synchronization context of the thread that
        /// started it, which is the WPF dispatcher when RunDownload runs on the UI thread.
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
                if (_objChildWindow != null)
                {
                    _objChildWindow.Closed += objChildWindow_Closed;
                    _objChildWindow?.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The footer status view's view model gets Internet set from the run's
                        // success flag.
                        var footer =
                            _regionManager.Regions["FooterLmsConnection"].Views.FirstOrDefault() as
                                WebserviceWeldaRexStatusView;
                        if (footer != null)
                        {
                            if (footer.DataContext is IWebserviceWeldaRexStatusViewModel viewModel)
                                viewModel.Internet = _isDownloadSuccess;
                        }
                    }));
                }

                if (_downloadingPlayerEventSubscriptionToken != null)
                {
                    _eventAggregator.GetEvent<DownloadingPlayerEvent>()
                        .Unsubscribe(_downloadingPlayerEventSubscriptionToken);
                    _downloadingPlayerEventSubscriptionToken = null;
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }

            // Shows the completion controls only when the worker was not cancelled and DoWork did
            // not throw; Continue appears only when content download was chosen.
            if (e.Cancelled == false && e.Error == null)
            {
                _webViewModel.ButtonVisible = "Visible";
                _webViewModel.CompleteImageVisible = "Visible";
                _webViewModel.isContinueVisible = _webDownloadViewModel.IsDownloadContentChecked
                    ? "Visible"
                    : "Hidden"; // Content is the Continue button
                _webViewModel.isProgressVisible = "Hidden";
            }

            // Automatic course downloads are turned back on whatever the outcome, matching the
            // switch-off in RunDownload.
            _containerProvider.Resolve<IAutomaticCourseUpdates>().ExecuteAutomaticCourseDownloads = true;
        }

        /// <summary>
        /// UserState is null when ReportProgress was called without text.
        /// </summary>
        private void _backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var textUpdate = e.UserState as string;
            var percentageChange = e.ProgressPercentage;
            UpdateProgress(percentageChange, textUpdate);
        }

        /// <summary>
        /// Called from ProgressChanged and from the automatic update handlers. All view model
        /// changes are queued on the child window's dispatcher, so nothing changes when there is no
        /// child window.
        /// </summary>
        private void UpdateProgress(int percentageChange, string textUpdate)
        {
            try
            {
                _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
                if (_objChildWindow != null)
                {
                    _objChildWindow.Closed += objChildWindow_Closed;
                    _objChildWindow?.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _webViewModel.Progress = percentageChange;
                        _webViewModel.Title = _sisMsg.getMessage("DownloadingUsersAndCourses");
                        // An empty string updates only the bar and title, but a null string adds
                        // an empty line because of the ?? below.
                        if (textUpdate == "") return;
                        // The Run only holds the text; just its Text goes into the collection, so
                        // its weight and size go no further.
                        var run = new System.Windows.Documents.Run()
                        {
                            Text = textUpdate ?? "",
                            FontWeight = FontWeights.Bold,
                            FontSize = 14
                        };
                        var soapInfo = _containerProvider.Resolve<ObservableCollection<string>>("LMSsoapInfo");
                        soapInfo.Add(run.Text);
                    }));
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Treats any response containing "ERROR:\n" as a failure: it marks the config as offline,
        /// reports 50 with the response and failure text, and clears the success flag.
        /// </summary>
        private bool IsSoapResponseValid(string soapResponse)
        {
            var IsValid = false;
            var quatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();
            if (soapResponse.Contains("ERROR:\n"))
            {
                quatetroConfig.IsConnectedToInternet = false;
                _backgroundWorker.ReportProgress(50,
                    soapResponse + "\n" + _sisMsg.getMessage("StatusProblem") + "\n" +
                    _sisMsg.getMessage("DownloadFailed") + "\n");
                _isDownloadSuccess = false;
                // Reassigning the parameter changes only the local copy, so the log line below
                // begins with "-1" rather than the response.
                soapResponse = "-1";
                _customLogger.Log($"{soapResponse}\n{_sisMsg.getMessage("StatusProblem")}\n{_sisMsg.getMessage("DownloadFailed")}\n", Category.Exception, Priority.High);
            }
            else
            {
                IsValid = true;
            }

            return IsValid;
        }

        /// <summary>
        /// Sets the request handle, posts, and parses the response only when it has no error
        /// marker; otherwise 50 is reported with the failure text.
        /// </summary>
        private void UserHandle()
        {
            var UsersDownloaded = "";
            // The handle is set before the post made in DoWebserviceForUser.
            _ws.WebserviceHandle = "<Students />"; //Set the WebserviceHandle
            _backgroundWorker.ReportProgress(10, _sisMsg.getMessage("DownloadingUsersPeriod"));
            UsersDownloaded = DoWebserviceForUser();
            if (IsSoapResponseValid(UsersDownloaded))
                HandleResponseForUsers(UsersDownloaded);
            else
                _backgroundWorker.ReportProgress(50,
                    _sisMsg.getMessage("StatusProblem") + "\n" + _sisMsg.getMessage("DownloadFailed") + "\n");
        }

        /// <summary>
        /// Builds the envelope from the client's current state and blocks until PostSoap returns
        /// the raw response text within DownloadTimeout.
        /// </summary>
        public string DoWebserviceForUser()
        {
            _backgroundWorker.ReportProgress(0, _sisMsg.getMessage("PostingMessage"));
            var soapEnvelopeXml = _ws.BuildSoapXML();
            return _ws.PostSoap(_ws.WebserviceUrl, soapEnvelopeXml, _ws.DownloadTimeout);
        }

        /// <summary>
        /// Returns "0" on success or "-1" on any failure. A SOAP fault is thrown as an Exception so
        /// it reaches the same catch; UserHandle does not use the result.
        /// </summary>
        public string HandleResponseForUsers(string soapResponse)
        {
            var soapXml = new System.Xml.XmlDocument();
            var status = "-1";

            try
            {
                // Removes every control character, including newlines and tabs, before parsing.
                var x = string.Join("",
                    soapResponse.Where(c => !char.IsControl(c)));
                // Decoding and then re-escaping each Worksite value makes both entity-encoded and
                // raw text into valid XML. For example, "A &amp; B" and "A & B" both become "A
                // &amp; B". The non-greedy match keeps adjacent Worksite elements separate.
                x = System.Text.RegularExpressions.Regex.Replace(x,
                    "<Worksite>(.*?)</Worksite>",
                    match =>
                    {
                        // Decoding and then re-escaping each Worksite value makes both
                        // entity-encoded and raw text valid XML, so "A &amp; B" and "A & B" both
                        // become "A &amp; B". The non-greedy match keeps adjacent Worksite
                        // elements apart.
                        var decoded = System.Net.WebUtility.HtmlDecode(match.Groups[1].Value);
                        var escaped =
                            System.Security.SecurityElement.Escape(decoded);
                        return "<Worksite>" + escaped + "</Worksite>";
                    });
                // Malformed XML throws here and leads to the catch with status "-1".
                soapXml.LoadXml(x);
                status = "0"; // Consider success until we get a fault string

                // The XmlDocument is parsed again as an XElement so LINQ to XML can query it.
                var xDoc = XElement.Parse(soapXml.InnerXml);
                // Descendants with a plain name matches only a faultstring element with no
                // namespace.
                if (xDoc.HasElements && xDoc.Descendants("faultstring").Any())
                {
                    var faultStrings = xDoc.Descendants("faultstring").First().Value;
                    throw new Exception(faultStrings);
                }

                _backgroundWorker.ReportProgress(10, _sisMsg.getMessage("StatusOK"));
                _backgroundWorker.ReportProgress(15, _sisMsg.getMessage("ParsingManagerResponse"));
                // Students are matched by the plain name "Student", also without a namespace.
                var part = xDoc.Descendants("Student");
                var studentCount = part.Count();
                _backgroundWorker.ReportProgress(20,
                    _sisMsg.getMessage("NumberOfUsersFound") + studentCount + "\n" +
                    _sisMsg.getMessage("DownloadInserted"));
                _customLogger.Log($"QUATETRO tracker -- Download Users. Count: {studentCount}, URL: {_ws.Url}",
                    Category.Info, Priority.High);
                var dbuser = _containerProvider.Resolve<IDbUser>("DBuser");
                // The XML is saved first; the lists below are refilled from the database, not from
                // the XML.
                dbuser.SaveToDB(xDoc);
                // An empty string moves the bar to 25 without adding a status line.
                _backgroundWorker.ReportProgress(25, "");
                // Invoke blocks the worker until the UI collections are rebuilt, so the final
                // StatusOK report comes after them.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var userCollection = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList");
                    var manageCollection = _containerProvider.Resolve<ObservableCollection<IDbUser>>("ManageUserList");
                    userCollection.Clear();
                    manageCollection.Clear();
                    var userListCollection = _containerProvider.Resolve<IDbUser>("DBuser").GetUsersFromDB();
                    var usersCounted = userListCollection.Count();
                    var progress = 1;
                    foreach (var userItem in userListCollection)
                    {
                        userCollection.Add(userItem);
                        manageCollection.Add(userItem);
                        // Maps the loop onto 50 to 100: with 4 users, progress 1 to 4 gives 62,
                        // 75, 87 and 100 through integer division. The body runs only when the
                        // count is above zero, so it never divides by zero.
                        _backgroundWorker.ReportProgress(50 + progress * 50 / usersCounted, "");
                        ++progress;
                    }
                    // Groups are loaded before the cast; if GroupList is not an
                    // ObservableCollection<IDbGroup>, the return leaves only this lambda, and the
                    // group tree and combo list keep their old contents.
                    _containerProvider.Resolve<IGroupList>("GroupList").LoadGroups();
                    if (_containerProvider.Resolve<IGroupList>("GroupList") is not ObservableCollection<IDbGroup>
                        groupCollection)
                        return;
                    var userTreeBuilding = _containerProvider.Resolve<IUserTreeBuilding>("UserTreeBuilding");
                    var groupTreeList = _containerProvider.Resolve<ObservableCollection<IUserTreeItem>>("GroupTreeList");
                    groupTreeList.Clear();
                    groupTreeList.AddRange(userTreeBuilding.CreateGroupTreeCollection(groupCollection,
                        manageCollection));
                    // Grouping by name keeps one entry per distinct GroupName in first-seen order,
                    // so groups A, B, A give A, B.
                    IEnumerable<string?> groupList = from p in groupCollection
                        group p by p.GroupName
                        into grp
                        select grp.FirstOrDefault().GroupName;
                    var comboGroupList = _containerProvider.Resolve<ObservableCollection<string>>("ComboGroupList");
                    comboGroupList.Clear();
                    foreach (string groupitems in groupList.ToObservableCollection())
                    {
                        comboGroupList.Add(groupitems);
                    }
                });
                // A final report of 0 resets the bar and adds the StatusOK line.
                _backgroundWorker.ReportProgress(0, _sisMsg.getMessage("StatusOK") + "\n");
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                _isDownloadSuccess = false;
                status = "-1";
                // The failure line includes the exception message, so a SOAP fault shows its
                // faultstring here.
                _backgroundWorker.ReportProgress(50,
                    _sisMsg.getMessage("StatusColon") + ex.Message + "\n" + _sisMsg.getMessage("DownloadFailed") + "\n");
                _customLogger.Log(
                    _sisMsg.getMessage("StatusColon") + ex.Message + "\n" + _sisMsg.getMessage("DownloadFailed") +
                    "\n",
                    Category.Exception, Priority.High);
            }

            return status;
        }
    }
}

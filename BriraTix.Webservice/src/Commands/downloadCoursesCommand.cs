/*
 * Starts a course download from the web service and shows its progress in a child window. Execute
 * first checks the proxy credentials, network connectivity and whether courses are already
 * downloading. It then places WebserviceView in the "CPRegionName" region and either runs
 * GetCourses on a BackgroundWorker or waits for an automatic course update that is already
 * running. Progress from both paths goes through UpdateProgress, which appends text to the shared
 * "LMSsoapInfo" collection, and both paths end in UpdateDialogCompletionStatus. _isDownloadSuccess
 * is the shared result: the worker thread or the automatic-update handler writes it, and the
 * completion step reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Webservice.View;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice.Commands
{
    /// <summary>
    /// CanExecute always returns true, so this class never disables the command, and the shown code
    /// never raises CanExecuteChanged.
    /// </summary>
    public class DownloadCoursesCommand : IDownloadCoursesCommand
    {
        private readonly IDownloadCourses _downloadCourses;
        private string? _webserviceDownloadCourseText;
        /// <summary>
        /// Resolved lazily on first read, so _sisMsg must already be assigned; the constructor
        /// assigns it before it sets Title from this property.
        /// </summary>
        private string WebserviceDownloadCourseText => _webserviceDownloadCourseText ??= _sisMsg.getMessage("Download");
        private readonly IContainerProvider _containerProvider;
        private readonly ICourseViewModel _courseViewModel;
        private readonly IWebserviceViewModel _webViewModel;
        private readonly IRegionManager _regionManager;
        private readonly ICustomLogger _customLogger;
        /// <summary>
        /// Reassigned from IMessages.ChildWindow each time the dialog is shown, updated or
        /// completed, and null when that window is not a WPF Window.
        /// </summary>
        private Window? _objChildWindow;
        /// <summary>
        /// Created on the child window's dispatcher in ShowDownloadDialog; Show is called on it
        /// only when it is non-null.
        /// </summary>
        private CloseButtonHider? _objHideorShowCloseButton;
        private readonly IMessages _sisMsg;
        private readonly ISimpleSoap _ws;
        /// <summary>
        /// Created on the first download that reaches the worker stage and reused by later runs; it
        /// is passed by ref to GetCourses so that method can report progress through it.
        /// </summary>
        private BackgroundWorker? _backgroundWorker;
        private const string DownloadSuccessImage = "DownloadSuccessImage";
        private const string DownloadFailedImage = "DownloadFailedImage";
        private readonly IWebserviceWeldaRexStatusViewModel _lmsStatusVm;
        /// <summary>
        /// Reset to true at the start of each download; written on the worker thread or by
        /// HandleAutoDownloadComplete, and read later inside a dispatcher callback.
        /// </summary>
        private bool _isDownloadSuccess = true;

        /// <summary>
        /// Resolves messages, the logger, the SOAP client registered under the name "WS" and the
        /// LMS status view model, then seeds the dialog title, subtitle and success image.
        /// </summary>
        public DownloadCoursesCommand(IContainerProvider containerProvider, ICourseViewModel courseViewModel, IWebserviceViewModel webViewModel, IRegionManager rm, IDownloadCourses downloadCourses)
        {
            _containerProvider = containerProvider;
            _courseViewModel = courseViewModel;
            _webViewModel = webViewModel;
            _regionManager = rm;
            _downloadCourses = downloadCourses;
            _sisMsg = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _ws = _containerProvider.Resolve<ISimpleSoap>("WS");
            _lmsStatusVm = _containerProvider.Resolve<IWebserviceWeldaRexStatusViewModel>();

            _webViewModel.Title = WebserviceDownloadCourseText;
            _webViewModel.WebserviceDownloadSubTitle = _sisMsg.getMessage("CheckingManager");
            _webViewModel.StatusImage = DownloadSuccessImage;
        }

        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler? CanExecuteChanged;

        public void Execute(object param)
        {
            IAutomaticCourseUpdates autoUpdater = null;
            try
            {
                // Automatic course downloads stay off while this command runs. They are switched
                // back on when the worker completes normally, when a waited-for automatic update
                // finishes (HandleAutoDownloadComplete), or here when no download starts.
                autoUpdater = _containerProvider.Resolve<IAutomaticCourseUpdates>();
                autoUpdater.ExecuteAutomaticCourseDownloads = false;
                _webViewModel.WebserviceDownloadSubTitle = _sisMsg.getMessage("CheckingManager");

                //If either the proxyUser OR the proxyPassword is null then display authentication dialog
                if ((!string.IsNullOrEmpty(_ws.Proxy) && !string.IsNullOrEmpty(_ws.ProxyUserID) && string.IsNullOrEmpty(_ws.ProxyPassword)) ||
                    (string.IsNullOrEmpty(_ws.ProxyUserID) && !string.IsNullOrEmpty(_ws.ProxyPassword)))
                {
                    // Example: Proxy "p", ProxyUserID "u" and an empty ProxyPassword, or an empty
                    // user ID with password "x", both end here; with all three empty the download
                    // continues. No download starts, so automatic downloads are switched back on
                    // before the authentication view opens.
                    autoUpdater.ExecuteAutomaticCourseDownloads = true;
                    _ws.InvokingCommand = (ICommand)_containerProvider.Resolve<IDownloadCoursesCommand>();
                    var ic = _containerProvider.Resolve<IWebserviceProxyAuthenticationViewCommand>();
                    ic.Execute(null);
                    return;
                }

                // Refreshes the connectivity flags before they are read on the next line.
                _lmsStatusVm.CheckNetConnectivity();
                if (_lmsStatusVm.isRemoteServer && !_lmsStatusVm.isProxyConnected)
                {
                    autoUpdater.ExecuteAutomaticCourseDownloads = true;
                    _ws.InvokingCommand = (ICommand)_containerProvider.Resolve<IDownloadCoursesCommand>();
                    var ic = _containerProvider.Resolve<IWebserviceProxyAuthenticationViewCommand>();
                    ic.Execute(null);
                    return;
                }

                var _downloadCoursesAndUsersCommand = _containerProvider.Resolve<IDownloadCourses>();
                var _downloadQueue = _containerProvider.Resolve<IDownloadQueue>();
                var e = _containerProvider.Resolve<Prism.Events.IEventAggregator>();
                var f = _containerProvider.Resolve<IMessages>();

                // While another course download runs, only a message box is published. Its
                // OnCompleteAction runs later, when the user picks a button, and only the
                // StopCourses choice stops the queue and the downloads.
                if (_downloadCoursesAndUsersCommand.IsDownloadingCourses())
                {
                    e.GetEvent<MessageBoxEvent>().Publish(new MessageBoxEventParameters()
                    {
                        WindowTitle = f.getMessage("DownloadsInProgress"),
                        MessageText = f.getMessage("StopCoursesOrTryAgain"),
                        ButtonDefs = new Dictionary<string, CustomMessageBoxResult>
                        {
                            { f.getMessage("StopCourses"), CustomMessageBoxResult.StopCourses },
                            { f.getMessage("TryAgainLaterDownloads"), CustomMessageBoxResult.No }
                        },
                        OnCompleteAction = result =>
                        {
                            if (result == CustomMessageBoxResult.StopCourses)
                            {
                                _downloadQueue.Stop();
                                _downloadCoursesAndUsersCommand.StopDownloads();
                            }
                        }
                    });
                    // Runs right after publishing, without waiting for the user's answer.
                    autoUpdater.ExecuteAutomaticCourseDownloads = true;
                    return;
                }

                // Clears a failure left over from an earlier run so the new run starts as a
                // success.
                _isDownloadSuccess = true;
                _webViewModel.WebServiceIcon = "/BriraTix.Shell;component/Images/Icons-48/download%20icon-48.png";
                _webViewModel.StatusImage = DownloadSuccessImage;

                IShowChildWindow vm = _containerProvider.Resolve<IShowChildWindow>();
                vm.InitializeChildWindow(_containerProvider, 400, 400, true, WindowStyle.SingleBorderWindow, null, null);
                // The Regions indexer throws if the region is missing; the outer catch then logs
                // the error and switches automatic downloads back on.
                IRegion daContentRegion = _regionManager.Regions["CPRegionName"];

                var downloadCoursesView = _containerProvider.Resolve<WebserviceView>();
                // Removes only the first view, so the download view replaces one earlier view
                // instead of stacking on it.
                if (daContentRegion.Views.Any())
                {
                    daContentRegion.Remove(daContentRegion.Views.First());
                }
                daContentRegion.Add(downloadCoursesView);
                vm.PopupChildWindow(false);

                // UpdateProgress appends to this collection, so earlier status lines are cleared
                // before the new run.
                var errorMessage = _containerProvider.Resolve<ObservableCollection<string>>("LMSsoapInfo");
                if (errorMessage.Any())
                {
                    errorMessage.Clear();
                }

                if (_backgroundWorker == null)
                {
                    _backgroundWorker = CreateBackGroundWorker();
                }

                _webViewModel.ButtonVisible = "Hidden";
                _webViewModel.CompleteImageVisible = "Hidden";
                _webViewModel.isContinueVisible = "Hidden";

                // Sets ShowDownloadContent only when content download is checked; otherwise the
                // flag keeps whatever value it already had.
                if (_containerProvider.Resolve<IWebserviceDownloadViewModel>().IsDownloadContentChecked)
                    _containerProvider.Resolve<IWebserviceViewModel>().ShowDownloadContent = true;

                ShowDownloadDialog();

                // When an automatic update window is already in progress, the worker is not
                // started. The dialog shows 50% and subscribes to the automatic download events;
                // HandleAutoDownloadComplete later removes both subscriptions.
                if (_containerProvider.Resolve<IAutomaticCourseUpdates>().AutoDownloadWindowInProgress)
                {
                    UpdateProgress(50, _sisMsg.getMessage("WaitingForAutomaticCourseUpdates"));
                    e.GetEvent<AutomaticDownloadEvent>().Subscribe(HandleAutoDownloadComplete);
                    e.GetEvent<AutomaticDownloadProgressEvent>().Subscribe(HandleAutoDownloadProgressUpdate);
                }
                else
                {
                    _backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Automatic downloads are switched back on only if the updater had been resolved
                // before the exception.
                _customLogger.LogException(ex);
                if (autoUpdater != null) autoUpdater.ExecuteAutomaticCourseDownloads = true;
            }
        }

        /// <summary>
        /// Progress reporting must be enabled, because ReportProgress throws on a worker that does
        /// not report progress.
        /// </summary>
        private BackgroundWorker CreateBackGroundWorker()
        {
            var bWorker = new BackgroundWorker();
            bWorker.DoWork += _backgroundWorker_DoWork;
            bWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
            bWorker.ProgressChanged += _backgroundWorker1_ProgressChanged;
            bWorker.WorkerReportsProgress = true;
            bWorker.WorkerSupportsCancellation = true;
            return bWorker;
        }

        /// <summary>
        /// Makes the progress bar visible and hooks the window's Closed event. If ChildWindow is
        /// not a Window, it returns without hiding the close button.
        /// </summary>
        private void ShowDownloadDialog()
        {
            _webViewModel.isProgressVisible = "Visible";
            _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
            if (_objChildWindow == null)
            {
                return;
            }
            _objChildWindow.Closed += objChildWindow_Closed;

            // The close button stays hidden while the courses download; it is shown again when
            // the dialog is finished (UpdateDialogCompletionStatus) or the download fails.
            _objChildWindow.Dispatcher.BeginInvoke(() =>
            {
                _objHideorShowCloseButton = new CloseButtonHider(_objChildWindow);
                _objHideorShowCloseButton.Hide();
            });
        }

        /// <summary>
        /// Runs on a thread-pool thread. If GetCourses throws, the run is marked as failed and two
        /// reports follow: 100% with the problem text, then 0% with "FailedStatus".
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _customLogger.Log("QUATETRO tracker -- Beginning courses update", Category.Info, Priority.Medium, GetType());

            try
            {
                _isDownloadSuccess = _downloadCourses.GetCourses(ref _backgroundWorker);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);

                _isDownloadSuccess = false;
                _backgroundWorker.ReportProgress(100, _sisMsg.getMessage("StatusProblem") + "\n" + _sisMsg.getMessage("DownloadFailed") + "\n");

                // The close button is shown again on failure so the user can dismiss the dialog.
                if (_objChildWindow != null)
                {
                    _objChildWindow.Dispatcher.BeginInvoke(() =>
                    {
                        if (_objHideorShowCloseButton != null)
                        {
                            _objHideorShowCloseButton.Show();
                        }
                    });
                }
            }

            // StatusImage is set from the worker thread, before the final progress report is
            // raised.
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

            _customLogger.Log("QUATETRO tracker -- Finalizing courses update", Category.Info, Priority.Medium, GetType());
        }

        /// <summary>
        /// Resets the course locale and the dialog's view-model state so the next Execute starts
        /// from zero progress with empty text, title and icon. It also disposes the worker.
        /// </summary>
        private void objChildWindow_Closed(object? sender, EventArgs e)
        {
            _courseViewModel.LocaleSelected = null;

            if (_backgroundWorker != null)
            {
                _backgroundWorker.Dispose();
            }

            _webViewModel.Progress = 0;
            _webViewModel.SoapText.Clear();
            _webViewModel.Title = string.Empty;
            _webViewModel.WebServiceIcon = string.Empty;
        }

        /// <summary>
        /// For a worker started from the UI thread, this runs on that thread. A cancelled or
        /// faulted run is only logged: the completion status is not shown and automatic downloads
        /// stay off.
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                _customLogger.Log("GetCoursesCommand background worker canceled before completion", Category.Exception, Priority.High);
            }
            else if (e.Error != null)
            {
                _customLogger.Log($"GetCoursesCommand background worker error {e.Error}", Category.Exception, Priority.High);
            }
            else
            {
                UpdateDialogCompletionStatus();

                _containerProvider.Resolve<IAutomaticCourseUpdates>().ExecuteAutomaticCourseDownloads = true;
            }
        }

        /// <summary>
        /// Copies _isDownloadSuccess into the Internet flag of the footer "FooterLmsConnection"
        /// view model on the window's dispatcher.
        /// </summary>
        private void UpdateDialogCompletionStatus()
        {
            try
            {
                _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
                if (_objChildWindow != null)
                {
                    _objChildWindow.Closed += objChildWindow_Closed;

                    if (_objChildWindow != null)
                    {
                        _objChildWindow.Dispatcher.BeginInvoke(() =>
                        {
                            var view = _regionManager.Regions["FooterLmsConnection"].Views.FirstOrDefault() as WebserviceWeldaRexStatusView;
                            if (view != null)
                            {
                                var vm = view.DataContext as IWebserviceWeldaRexStatusViewModel;
                                if (vm != null)
                                {
                                    vm.Internet = _isDownloadSuccess;
                                }
                            }
                        });
                    }
                }
            }
            catch(Exception ex) { _customLogger.LogException(ex); }
            finally
            {
                // The finally block runs even when resolving the window or the region throws, so
                // the close button and the completion controls are always revealed. Continue is
                // shown only when content download is checked.
                ShowCloseButton();
                _webViewModel.ButtonVisible = "Visible";
                _webViewModel.CompleteImageVisible = "Visible";
                _webViewModel.isContinueVisible = _containerProvider.Resolve<IWebserviceDownloadViewModel>().IsDownloadContentChecked ? "Visible" : "Hidden";
                _webViewModel.isProgressVisible = "Hidden";
            }
        }

        /// <summary>
        /// UserState is cast with as, so a non-string state becomes null. UpdateProgress then adds
        /// an empty string, because null is not equal to "".
        /// </summary>
        private void _backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var text = e.UserState as string;
            UpdateProgress(e.ProgressPercentage, text);
        }

        private void HandleAutoDownloadProgressUpdate(AutomaticDownloadProgressEventArgs progressEvent)
        {
            UpdateProgress(progressEvent.Percent, progressEvent.Status);
        }

        /// <summary>
        /// Ends the wait started in Execute: it stores the result, drops both subscriptions and
        /// switches automatic downloads back on. A progress report is raised only if a worker
        /// exists from an earlier run; the dialog is completed either way.
        /// </summary>
        private void HandleAutoDownloadComplete(bool success)
        {
            _isDownloadSuccess = success;
            _containerProvider.Resolve<Prism.Events.IEventAggregator>().GetEvent<AutomaticDownloadEvent>().Unsubscribe(HandleAutoDownloadComplete);
            _containerProvider.Resolve<Prism.Events.IEventAggregator>().GetEvent<AutomaticDownloadProgressEvent>().Unsubscribe(HandleAutoDownloadProgressUpdate);
            _containerProvider.Resolve<IAutomaticCourseUpdates>().ExecuteAutomaticCourseDownloads = true;

            if (_isDownloadSuccess)
            {
                _webViewModel.StatusImage = DownloadSuccessImage;
                _backgroundWorker?.ReportProgress(100, _sisMsg.getMessage("SyncStatusComplete"));
            }
            else
            {
                _webViewModel.StatusImage = DownloadFailedImage;
                _backgroundWorker?.ReportProgress(0, _sisMsg.getMessage("FailedStatus"));
            }
            UpdateDialogCompletionStatus();
        }
        /// <summary>
        /// Progress, title and text are changed inside a dispatcher callback on the window's
        /// thread, because worker and event callbacks may arrive on other threads. If the window
        /// cannot be resolved as a Window, the update is dropped.
        /// </summary>
        private void UpdateProgress(int percentageChange, string textUpdate)
        {
            try
            {
                _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
                if (_objChildWindow != null)
                {
                    _objChildWindow.Closed += objChildWindow_Closed;

                    if (_objChildWindow != null)
                    {
                        _objChildWindow.Dispatcher.BeginInvoke(() =>
                        {
                            _webViewModel.Progress = percentageChange;
                            _webViewModel.Title = _sisMsg.getMessage("DownloadingCourses");
                            // An empty string adds nothing. Example: "SyncStatusComplete" text
                            // adds one line, while "" leaves the collection as it is. The Run is
                            // used only for its Text value.
                            if (textUpdate != "")
                            {
                                var updateText = new Run
                                {
                                    Text = textUpdate ?? "",
                                    FontWeight = FontWeights.Bold,
                                    FontSize = 14
                                };
                                _containerProvider.Resolve<ObservableCollection<string>>("LMSsoapInfo").Add(updateText.Text);
                            }
                        });
                    }
                }
            }
            catch(Exception ex) { _customLogger.LogException(ex); }
        }

        /// <summary>
        /// Does nothing when the hider was never created, for example when ShowDownloadDialog found
        /// no window.
        /// </summary>
        private void ShowCloseButton()
        {
            if (_objHideorShowCloseButton != null)
            {
                _objHideorShowCloseButton.Show();
            }
        }
    }
}

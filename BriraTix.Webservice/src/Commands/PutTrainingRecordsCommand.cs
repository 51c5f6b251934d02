/*
 * Uploads pending training-record XML files to a remote SOAP service as a WPF command, doing the
 * work on a BackgroundWorker while a child window lists status messages. Execute first checks
 * proxy credentials and connectivity and, when they fall short, hands control to a
 * proxy-authentication command (in self-service mode it only logs and returns). Otherwise it
 * creates the worker once, shows the progress window unless in self-service mode, and starts the
 * worker. DoWork uploads users, optionally polls for commands, then posts each record file through
 * DoWebservice, judges the reply with IsSoapResponseValid and HandleResponse, and archives and
 * deletes each accepted file. ProgressChanged feeds the shared "LMSsoapInfo" collection, and
 * RunWorkerCompleted sets the footer indicator and final buttons from the shared
 * _isDownloadSuccess flag.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using System.Windows.Threading;
using Prism.Ioc;
using Prism.Regions;
using BriraTix.Webservice.Model;
using BriraTix.Webservice.View;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace BriraTix.Webservice.Commands
{
#pragma warning disable CA1416
    /// <summary>
    /// Command to upload new training records files to the QUATETRO LMS.
    /// </summary>
    public class PutTrainingRecordsCommand : IPutTrainingRecordsCommand
    {
        #region Variables

        /// <summary>
        /// Prism container from which nearly every collaborator is resolved, including the named
        /// registrations "WS" and "LMSsoapInfo"; some are resolved again during execution rather
        /// than only once here.
        /// </summary>
        private readonly IContainerProvider _containerProvider;
        private IRegionViewRegistry _regionViewRegistry;
        private readonly IWebserviceViewModel _webViewModel;
        private readonly IRegionManager _regionManager;
        private readonly IMessages _sisMsg;
        private readonly ISimpleSoap _ws;
        private readonly IQuatetroRegistry _sisReg;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IUploadUsers _upUsers;
        private readonly IDownloadUsers _downUsers;
        private readonly IXmlLinq _xmlLinq;
        /// <summary>
        /// Not readonly because Execute resolves the logger again at the start of every run.
        /// </summary>
        private ICustomLogger _customLogger;
        /// <summary>
        /// Taken in DoWork from IMessages.ChildWindow; it can be null, and every use checks for
        /// that.
        /// </summary>
        private Window _objChildWindow;
        /// <summary>
        /// Hides the child window's close button while the upload runs; it is created on that
        /// window's dispatcher and shown again at the end of DoWork, on success and on exception
        /// alike.
        /// </summary>
        private CloseButtonHider _objHideorShowCloseButton;

        /// <summary>
        /// Keys assigned to the view model's StatusImage at the end of DoWork; one marks success,
        /// the other failure or cancellation.
        /// </summary>
        private const String DownloadSuccessImage = "DownloadSuccessImage";
        private const String DownloadFailedImage = "DownloadFailedImage";
        private readonly IWebserviceWeldaRexStatusViewModel _lmsStatusVM;
        /// <summary>
        /// Read once in the constructor; when true, the command never opens the progress window or
        /// the proxy prompt.
        /// </summary>
        private readonly bool _kioskMode;
        /// <summary>
        /// Overall result of a run: reset to true in Execute, cleared by a rejected file, an
        /// unparsable reply or an exception in DoWork, and read by DoWork's final status and by
        /// RunWorkerCompleted's footer update. Because the file loop stops at the first failure, a
        /// false value always comes from the last file attempted.
        /// </summary>
        private bool _isDownloadSuccess = true;

        /// <summary>
        /// Is it complete?
        /// </summary>
        public bool BackgroundWorkerComplete;

        #endregion Variables

        #region Methods

        /// <summary>
        /// Required by the ICommand interface, defines if the Command can
        /// execute on the current object.
        /// </summary>
        /// <param name="param">Unused</param>
        /// <returns>Always returns true.</returns>
        public bool CanExecute(object param)
        {
            return true;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="registry">Reference to the IRegionViewRegistry object.</param>
        /// <param name="containerProvider">Reference to CompositionContainer object.</param>
        /// <param name="webViewModel">Reference to IWebserviceViewModel</param>
        /// <param name="rm"></param>
        /// <param name="upUsers"></param>
        /// <param name="downUsersCommand"></param>
        /// <param name="xmlLinq"></param>
        public PutTrainingRecordsCommand(IRegionViewRegistry registry, IContainerProvider containerProvider, IWebserviceViewModel webViewModel, IRegionManager rm, IUploadUsers upUsers, IDownloadUsers downUsersCommand, IXmlLinq xmlLinq)
        {
            _regionViewRegistry = registry;
            _containerProvider = containerProvider;
            _regionManager = rm;
            _webViewModel = webViewModel;
            _upUsers = upUsers;
            _downUsers = downUsersCommand;
            _xmlLinq = xmlLinq;
            // The SOAP client is the named "WS" registration of ISimpleSoap; it carries the proxy
            // settings, URL and timeout that Execute and DoWebservice read.
            _sisReg = _containerProvider.Resolve<IQuatetroRegistry>();
            _sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            _sisMsg = _containerProvider.Resolve<IMessages>();
            _ws = _containerProvider.Resolve<ISimpleSoap>("WS");
            _lmsStatusVM = _containerProvider.Resolve<IWebserviceWeldaRexStatusViewModel>();

            _customLogger = _containerProvider.Resolve<ICustomLogger>();

            // Puts upload wording and the upload icon on the shared view model at construction;
            // Execute sets several of these again on each run.
            _webViewModel.isContinueVisible = "Hidden";
            _webViewModel.Title = _sisMsg.getMessage("UploadingTrainingRecordsPeriod");
            _webViewModel.WebserviceDownloadSubTitle = _sisMsg.getMessage("RecordsSinceLastUpload");
            _webViewModel.WebServiceIcon = "/BriraTix.Shell;component/Images/Icons-48/upload%20icon-48.png";
            // Self-service mode is on only when the value equals "yes" in any letter case, so
            // "YES" turns it on while "true" or "1" leave it off.
            _kioskMode = _containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//selfservice_mode").Equals("yes", StringComparison.InvariantCultureIgnoreCase);
        }

        #region members (ICommand)

        /// <summary>
        /// Required by the ICommand interface, fires when the CanExecute is changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// OnCanExecuteChanged event.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            // Raises the event only when at least one handler is attached.
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }

        #endregion members

        /// <summary>
        /// The method that executes the command action.
        /// </summary>
        /// <param name="param">Unused.</param>
        public void Execute(object param)
        {
            try
            {
                _customLogger = _containerProvider.Resolve<ICustomLogger>();
                // Cleared here and set again in RunWorkerCompleted, so a caller reading this
                // public field can tell whether the current run has finished.
                BackgroundWorkerComplete = false;
                _webViewModel.WebserviceDownloadSubTitle = _sisMsg.getMessage("RecordsSinceLastUpload");
                _webViewModel.isContinueVisible = "Hidden";
                // Proxy authentication attempt if Proxy enabled
                if ((!string.IsNullOrEmpty(_ws.Proxy) && !String.IsNullOrEmpty(_ws.ProxyUserID) && string.IsNullOrEmpty(_ws.ProxyPassword))
                    || (string.IsNullOrEmpty(_ws.ProxyUserID) && !string.IsNullOrEmpty(_ws.ProxyPassword)))
                {
                    // No dialog may appear in self-service mode, so the run is abandoned after a
                    // debug log entry.
                    if (_kioskMode)
                    {
                        _customLogger.Log("Proxy and/or ProxyID and/or Password is empty", Category.Debug, Priority.Low);
                        return;
                    }
                    // The SOAP client is given a resolved instance of this command's interface as
                    // its InvokingCommand before the proxy-authentication command executes, so it
                    // is already in place when that command runs.
                    _ws.InvokingCommand = _containerProvider.Resolve<IPutTrainingRecordsCommand>();
                    var proAuthCommand = _containerProvider.Resolve<IWebserviceProxyAuthenticationViewCommand>();
                    proAuthCommand.Execute(null);
                    return;
                }

                // CheckNetConnectivity must run first because it refreshes the isRemoteServer and
                // isProxyConnected values tested next; a remote server without a proxy connection
                // takes the same prompt path as missing credentials.
                _lmsStatusVM.CheckNetConnectivity();
                if (_lmsStatusVM.isRemoteServer && !_lmsStatusVM.isProxyConnected)
                {
                    if (_kioskMode)
                    {
                        _customLogger.Log(".RemoteServer and !isProxyConnected fail", Category.Debug, Priority.Low);
                        return;
                    }
                    _ws.InvokingCommand = _containerProvider.Resolve<IPutTrainingRecordsCommand>();
                    var proAuthCommand = _containerProvider.Resolve<IWebserviceProxyAuthenticationViewCommand>();
                    proAuthCommand.Execute(null);
                    return;
                }

                _isDownloadSuccess = true;
                // ProgressChanged appends every status message to this shared collection, so it is
                // emptied first to show only this run's messages.
                var SoapInfoCollection = _containerProvider.Resolve<ObservableCollection<string>>("LMSsoapInfo");
                if (SoapInfoCollection.Any())
                    SoapInfoCollection.Clear();

                // The worker is created once and kept on the view model, so its three handlers are
                // attached only once and later runs reuse it.
                if (_webViewModel.SimpleBackgroundWorker == null)
                    _webViewModel.SimpleBackgroundWorker = CreateBackGroundWorker();

                // The progress window is built only in interactive mode: the close button reads
                // "Cancel" while work is under way and RunWorkerCompleted switches it to "Close".
                if (!_kioskMode)
                {
                    _webViewModel.ButtonVisible = "Hidden";
                    _webViewModel.CompleteImageVisible = "Hidden";
                    _webViewModel.isContinueVisible = "Hidden";
                    _webViewModel.CloseButton = _sisMsg.getMessage("Cancel");

                    var chilWin = _containerProvider.Resolve<IShowChildWindow>();
                    // The child window is initialised before the webservice view is placed in the
                    // "CPRegionName" region and popped up afterwards.
                    chilWin.InitializeChildWindow(_containerProvider, 0, 0, true, WindowStyle.SingleBorderWindow, null, null);

                    var cpRegion = _regionManager.Regions["CPRegionName"];
                    // Any existing view in the region is removed so the webservice view is the one
                    // on display.
                    if (cpRegion.Views.Any())
                        cpRegion.Remove(cpRegion.Views.First());
                    var objWeb  = _containerProvider.Resolve<WebserviceView>();
                    cpRegion.Add(objWeb);

                    chilWin.PopupChildWindow(false);
                    _webViewModel.Title = _sisMsg.getMessage("UploadingTrainingRecordsPeriod");
                    _webViewModel.WebServiceIcon = "/BriraTix.Shell;component/Images/Icons-48/upload%20icon-48.png";
                }
                // If the worker is still busy from an earlier run, RunWorkerAsync throws
                // InvalidOperationException, which the catch below logs; that run then does
                // nothing.
                _webViewModel.SimpleBackgroundWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                // Setup failures such as a missing region or a failed resolve are logged and
                // swallowed, and the worker is not started.
                _customLogger.LogException(ex);
            }
        }

        #region _backgroundWorker
        /// <summary>
        /// Progress reporting must be enabled because every stage calls ReportProgress, which
        /// throws InvalidOperationException otherwise; cancellation support lets
        /// TrainingRecordHandle see CancellationPending.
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
        /// Runs on a thread-pool thread, so anything touching the child window is queued on that
        /// window's Dispatcher, while the view model's visibility strings are set directly.
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                _webViewModel.isProgressVisible = "Visible";
                _webViewModel.ButtonVisible = "Visible";
                _webViewModel.CompleteImageVisible = "Hidden";
                _webViewModel.isContinueVisible = "Hidden";
                _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
                if (_objChildWindow != null) {
                    _objChildWindow.Closed += objChildWindow_Closed;
                    // BeginInvoke queues the close-button hiding without making the worker wait;
                    // the hider is kept in a field so the matching Show calls below can find it.
                    _objChildWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _objHideorShowCloseButton = new CloseButtonHider(_objChildWindow);
                        _objHideorShowCloseButton.Hide();
                    }));
                }

                // UPLOAD USER files
                if (_upUsers.Upload() > 0)
                {
                  // When the user upload reports more than zero, the user list is fetched again on
                  // the UI thread; BeginInvoke lets the worker continue without waiting for it.
                  Application.Current.Dispatcher.BeginInvoke(new Action(() => _downUsers.GetUsers()));
                }
                _webViewModel.SimpleBackgroundWorker.ReportProgress(0,_sisMsg.getMessage("UploadingNewUsers"));

                // Command polling runs synchronously on the worker thread and only when the config
                // value is "YES" in any letter case.
                if (_sisConfig.getConfigValue("//webservices//command_polling").ToUpper() == "YES")
                {
                    var wspoll = new WebservicePoll(_containerProvider);
                    wspoll.GetPollCommands();
                }
                     

                // TrainingRecordHandle sets e.Cancel when cancellation is pending; that flag picks
                // the final status below, and BackgroundWorker passes it on to RunWorkerCompleted
                // as Cancelled.
                TrainingRecordHandle(ref e);

                // The close button is shown again here on the normal path; the catch block does
                // the same so the window can be closed after a failure too.
                if (_objChildWindow != null)
                {
                    _objChildWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (_objHideorShowCloseButton != null)
                        {
                            _objHideorShowCloseButton.Show();
                        }
                    }));
                }
            }

            catch (Exception)
            {
                // The exception is swallowed, so RunWorkerCompleted sees no Error and the failure
                // is visible only through this flag.
                _isDownloadSuccess = false;
                if (_objChildWindow != null)
                {
                    _objChildWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (_objHideorShowCloseButton != null)
                        {
                            _objHideorShowCloseButton.Show();
                        }
                    }));
                }
            }

            // Final status: cancelled gives the failed image at 0 percent; otherwise a true flag
            // gives the success image at 100 percent and returns, and a false flag gives the
            // failed image at 0 percent.
            if (e.Cancel)
            {
                _webViewModel.StatusImage = DownloadFailedImage;
                _webViewModel.SimpleBackgroundWorker.ReportProgress(0, _sisMsg.getMessage("SyncStatusColonCancelled"));
            }
            else
            {
                if (_isDownloadSuccess)
                {
                    _webViewModel.StatusImage = DownloadSuccessImage;
                    _webViewModel.SimpleBackgroundWorker.ReportProgress(100, _sisMsg.getMessage("SyncStatusComplete"));
                    return;
                }
                _webViewModel.StatusImage = DownloadFailedImage;
                _webViewModel.SimpleBackgroundWorker.ReportProgress(0, _sisMsg.getMessage("FailedStatus"));
            }
        }

        /// <summary>
        /// When the progress window closes, the worker is disposed and progress, SOAP text, title
        /// and icon are cleared so the next window starts empty.
        /// </summary>
        private void objChildWindow_Closed(object sender, EventArgs e)
        {
            if(_webViewModel.SimpleBackgroundWorker != null) _webViewModel.SimpleBackgroundWorker.Dispose();
            _webViewModel.Progress = 0;
            _webViewModel.SoapText.Clear();
            _webViewModel.Title = string.Empty;
            _webViewModel.WebServiceIcon = string.Empty;
        }

        /// <summary>
        /// BackgroundWorker raises this on the context that called RunWorkerAsync, so region and
        /// view-model updates here run there.
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                BackgroundWorkerComplete = true;

                //LMS Connection GREEN ICON change
                if (_regionManager.Regions.ContainsRegionWithName("FooterLmsConnection"))
                {
                    // If the footer region holds no view or a view of another type, the cast
                    // yields null and the indicator stays unchanged.
                    var targetView = (_regionManager.Regions["FooterLmsConnection"].Views.FirstOrDefault() as WebserviceWeldaRexStatusView);
                    // if region view was not found, it  is probably because this is the last thing to happen in this program
                    if (targetView != null)
                    {
                        var model = targetView.DataContext as IWebserviceWeldaRexStatusViewModel;
                        if (model != null)
                            model.Internet = _isDownloadSuccess;
                    }
                }
            }
            catch (Exception exp)
            {
                //This problem does not need to be reported.
                _customLogger.LogException(exp);
            }

            // Cancelled shows the buttons and completion image but leaves the progress bar; Error
            // only relabels the close button; a normal finish also hides the progress bar. Error
            // is set only by exceptions that escape DoWork's try/catch, for example in its final
            // status reporting.
            if (e.Cancelled)
            {
                _webViewModel.CloseButton = _sisMsg.getMessage("Close");
                _webViewModel.ButtonVisible = "Visible";
                _webViewModel.CompleteImageVisible = "Visible";
                return;
            }
            else if (e.Error != null)
            {
                _webViewModel.CloseButton = _sisMsg.getMessage("Close");
                return;
            }
            _webViewModel.ButtonVisible = "Visible";
            _webViewModel.CompleteImageVisible = "Visible";
            _webViewModel.isProgressVisible = "Hidden";
            _webViewModel.CloseButton = _sisMsg.getMessage("Close");
        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call: it sets the percentage and adds the
        /// message to the shared collection. Only the Run's Text reaches the collection, so a null
        /// or non-string UserState adds an empty entry.
        /// </summary>
        private void _backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            _webViewModel.Progress = e.ProgressPercentage;
            var myRun = new Run { Text = e.UserState as string ?? "" };
            myRun.FontWeight = FontWeights.Bold;
            myRun.FontSize = 14;
            var myRun64 = myRun;

            _webViewModel.Title = _sisMsg.getMessage("UploadingTrainingRecordsPeriod");
            var SoapInfoCollection = _containerProvider.Resolve<ObservableCollection<string>>("LMSsoapInfo");
            SoapInfoCollection.Add(myRun64.Text);
        }
        #endregion
        #region Service call methods

        /// <summary>
        /// A reply counts as invalid only when it contains the literal text "ERROR:" followed by a
        /// newline; the reply itself is then reported along with the problem message, and any other
        /// reply, including an empty one, returns true.
        /// </summary>
        private bool IsSoapResponseValid(string soapResponse)
        {
            var state = false;
            if (soapResponse.Contains("ERROR:\n"))
            {
                _webViewModel.SimpleBackgroundWorker.ReportProgress(0, soapResponse + "\n" + _sisMsg.getMessage("StatusProblem") + "\n");
                soapResponse = "-1";
            }
            else
            {
                state = true;
            }
            return state;
        }
        #endregion
        /// <summary>
        /// Uploads the record files one at a time, stopping at the first failure so that later
        /// files stay on disk for the next run. Progress is round(x / fileCount * 90) + 7, with
        /// banker's rounding from Convert.ToInt32: for 4 files, x = 1 gives 22.5 → 22 → 29, then
        /// 52, 75 and 97.
        /// </summary>
        private void TrainingRecordHandle(ref DoWorkEventArgs e)
        {
            _webViewModel.SimpleBackgroundWorker.ReportProgress(2, _sisMsg.getMessage("UploadingTrainingRecordsPeriod"));

            var trModel = _containerProvider.Resolve<ITRModel>();
            FileInfo[] fInfo = trModel.GetTrainingRecords();
            // With no files the loop body never runs, so the division by fileCount is never
            // reached and DoWork reports completion.
            var fileCount = fInfo.Count();

            _webViewModel.SimpleBackgroundWorker.ReportProgress(5, _sisMsg.getMessage("TrainingRecordsFound") + fInfo.Count());
            _customLogger.Log("QUATETRO tracker -- Uploading TRs. URL: " + _ws.Url, Category.Debug, Priority.High);
            var x = 1;
            foreach (var t in fInfo)
            {
                // Cancellation is checked only between files, so a file already being posted
                // finishes before the run stops.
                if (_webViewModel.SimpleBackgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                var fileName = t.DirectoryName + @"\" + t.Name;
                var file = _xmlLinq.LoadXml(fileName);
                _customLogger.Log("QUATETRO tracker -- TR: " + t, Category.Debug, Priority.High);

                // The loaded document's root, in string form, is wrapped in a TrainingRecords
                // element and stored on the SOAP client before DoWebservice builds its envelope.
                _ws.WebserviceHandle = "<TrainingRecords>" + file.Root + "</TrainingRecords>";
                var progress = Convert.ToInt32(Convert.ToDouble(x) / Convert.ToDouble(fileCount) * 90) + 7;
                Stopwatch sw = null;
                // Timing is logged only when //startup//debug equals "YES" in any case; otherwise
                // sw stays null and the stop-and-log steps are skipped.
                if (_sisConfig.getConfigValue("//startup//debug").Equals("YES", StringComparison.OrdinalIgnoreCase)) {
                    _customLogger.Log("Before DoWebservice();", Category.Debug, Priority.None);
                    sw = new Stopwatch();
                    sw.Start();
                }
                var soapResponse = DoWebservice(progress);
                if (sw != null) {
                    sw.Stop();
                    _customLogger.Log($"After DoWebservice()(); : {sw.ElapsedMilliseconds} ms", Category.Debug, Priority.None);
                }

                // A valid reply is parsed by HandleResponse, where "-1" means rejected and
                // anything else means accepted.
                if (IsSoapResponseValid(soapResponse))
                {
                    if (_sisConfig.getConfigValue("//startup//debug").Equals("YES", StringComparison.OrdinalIgnoreCase)) {
                        _customLogger.Log("Before HandleResponse();", Category.Debug, Priority.None);
                        sw = new Stopwatch();
                        sw.Start();
                    }
                    var parsestr = HandleResponse(soapResponse, progress);
                    if (sw != null) {
                        sw.Stop();
                        _customLogger.Log($"After HandleResponse(); : {sw.ElapsedMilliseconds} ms", Category.Debug, Priority.None);
                    }

                    if (parsestr != "-1")
                    {
                        // x++ prints the current index and then advances it, so the first success
                        // shows "1 of 4" and leaves x at 2, which is why the count saved below is
                        // x - 1.
                        _webViewModel.SimpleBackgroundWorker.ReportProgress(progress, _sisMsg.getMessage("UploadedColon") + x++ + " " + _sisMsg.getMessage("of") + " " + fInfo.Length + "\n");
                        // The file is copied into the archive folder, overwriting any earlier
                        // copy, before the original is deleted; if the copy throws, the original
                        // stays and DoWork's catch marks the run failed.
                        File.Copy(t.DirectoryName + @"\" + t.Name, _sisReg.DataLocation + @"\QUATETRO_ARCHIVE\ARas" + t.Name, true);
                        File.Delete(t.DirectoryName + @"\" + t.Name);
                        // The date is saved as a string in the current culture's format, and the
                        // dashboard below reads it back in that same form.
                        _sisConfig.UpdateConfigValue("//training_module//last_record_uploaded_date", DateTime.Now.ToString(CultureInfo.CurrentCulture));
                        _sisConfig.UpdateConfigValue("//training_module//no_of_records_uploaded", (x - 1).ToString(CultureInfo.CurrentCulture));
                      //--- main thread will wait till this background thread complete to update UI thus this call move to main thread
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                        {
                            {
                                var gBTviewModel = _containerProvider.Resolve<IGBTViewModel>();
                                // This return leaves only the dispatched lambda, not the upload
                                // loop.
                                if (gBTviewModel == null) return;
                                gBTviewModel.LastRecordUploadedDate = _containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//last_record_uploaded_date");
                                gBTviewModel.NoOfRecordsUploaded = _containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//no_of_records_uploaded");
                            }
                        }));
                        
                        _customLogger.Log("QUATETRO tracker -- TR uploaded. Status: Success", Category.Debug, Priority.High);
                        _isDownloadSuccess = true;
                    }
                    else
                    {
                        // A rejected file ends the loop; it and every later file stay in place.
                        _isDownloadSuccess = false;
                        _webViewModel.SimpleBackgroundWorker.ReportProgress(0, _sisMsg.getMessage("StatusProblem") + "\n" + _sisMsg.getMessage("UploadFailed") + "\n");
                        _customLogger.Log("QUATETRO tracker -- Soap reading response FAIL-1. Status: " + soapResponse, Category.Debug, Priority.High);
                        break;
                    }
                }
                else
                {
                    // A reply flagged as an error still goes through HandleResponse, and if that
                    // accepts it the file is archived like a valid one, with progress shown 3
                    // points higher.
                    if (soapResponse != "-1")
                    {
                        var parsestr = HandleResponse(soapResponse, progress);
                        if (parsestr != "-1")
                        {
                            _webViewModel.SimpleBackgroundWorker.ReportProgress(progress + 3 ,_sisMsg.getMessage("UploadedColon") + x++ + " " + _sisMsg.getMessage("of") + " " + fInfo.Length + "\n");
                            File.Copy(t.DirectoryName + @"\" + t.Name, _sisReg.DataLocation + @"\QUATETRO_ARCHIVE\ARas" + t.Name, true);
                            File.Delete(t.DirectoryName + @"\" + t.Name);
                            _sisConfig.UpdateConfigValue("//training_module//last_record_uploaded_date", DateTime.Now.ToString(CultureInfo.CurrentCulture));
                            _sisConfig.UpdateConfigValue("//training_module//no_of_records_uploaded", (x - 1).ToString(CultureInfo.CurrentCulture));
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                            {
                                {
                                    var gBTviewModel = _containerProvider.Resolve<IGBTViewModel>();
                                    if (gBTviewModel == null) return;
                                    gBTviewModel.LastRecordUploadedDate = _containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//last_record_uploaded_date");
                                    gBTviewModel.NoOfRecordsUploaded = _containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//no_of_records_uploaded");
                                }
                            }));
                            _customLogger.Log("QUATETRO tracker -- TR uploaded. Status: Success", Category.Debug, Priority.High);
                            _isDownloadSuccess = true;
                        }
                        else
                        {
                            // Failure here ends the loop without another progress message, since
                            // HandleResponse has already reported the fault text.
                            _isDownloadSuccess = false;
                            _customLogger.Log("QUATETRO tracker -- Soap response FAIL-2: " + soapResponse, Category.Debug, Priority.High);
                            break;
                        }
                    }
                    else
                    {
                        // Reports the generic upload failure and ends the loop.
                        _isDownloadSuccess = false;
                        _webViewModel.SimpleBackgroundWorker.ReportProgress(0, _sisMsg.getMessage("StatusProblem") + "\n" + _sisMsg.getMessage("UploadFailed") + "\n");
                        _customLogger.Log("QUATETRO tracker -- Soap response FAIL-3. Status: " + _sisMsg.getMessage("StatusProblem"), Category.Debug, Priority.High);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Builds the envelope from the SOAP client's current state and posts it to its
        /// WebserviceUrl with its UploadTimeout, returning the raw reply. It calls ReportProgress
        /// first, so it needs SimpleBackgroundWorker to exist with progress reporting enabled.
        /// </summary>
        public string DoWebservice(int progress)
        {
            _webViewModel.SimpleBackgroundWorker.ReportProgress(progress, _sisMsg.getMessage("PostingMessage"));

            var traingRecordsSoapXml = _ws.BuildSoapXML();
            Stopwatch sw = null;
            if (_sisConfig.getConfigValue("//startup//debug").Equals("YES", StringComparison.OrdinalIgnoreCase)) {
                _customLogger.Log("Before PostSoap();", Category.Debug, Priority.None);
                sw = new Stopwatch();
                sw.Start();
            }
            var response = _ws.PostSoap(_ws.WebserviceUrl, traingRecordsSoapXml, _ws.UploadTimeout);
            if (sw != null) {
                sw.Stop();
                _customLogger.Log($"After PostSoap()(); : {sw.ElapsedMilliseconds} ms", Category.Debug, Priority.None);
            }

            return response;
        }

        /// <summary>
        /// Returns "0" when the reply is accepted and "-1" otherwise. It is accepted only when the
        /// parsed document's entire InnerText is exactly "XML OK", so any extra text in the reply
        /// fails.
        /// </summary>
        public string HandleResponse(string soapResponse, int Progress)
        {
            var xmldoc = new XmlDocument();
            string returnString;
            try
            {
                xmldoc.LoadXml(soapResponse);
                if (_sisConfig.getConfigValue("//startup//debug").ToUpper() == "YES")
                {
                    // In debug mode each reply overwrites the same TRSoap.xml file; an error while
                    // writing it falls into the outer catch and makes the reply count as failed.
                    xmldoc.Save(_sisReg.DataLocation + @"\LOGS\TRSoap.xml");
                }

                _webViewModel.SimpleBackgroundWorker.ReportProgress(Progress, _sisMsg.getMessage("StatusOK"));
                _webViewModel.SimpleBackgroundWorker.ReportProgress(Progress, _sisMsg.getMessage("ParsingManagerResponse"));
                var xmlNodes = xmldoc.InnerText;
                if (xmlNodes == "XML OK")
                {
                    returnString = "0";
                    _webViewModel.SimpleBackgroundWorker.ReportProgress(Progress, _sisMsg.getMessage("StatusOK"));
                }
                else
                {
                    string faultString;
                    try
                    {
                        // Uses the first element named faultstring anywhere in the reply; if none
                        // exists, SelectSingleNode returns null, the next access throws, and the
                        // whole InnerText is reported instead.
                        faultString = xmldoc.SelectSingleNode("//faultstring").FirstChild.Value;
                    }
                    catch(Exception)
                    {
                        faultString = xmldoc.InnerText;
                    }
                     
                    _webViewModel.SimpleBackgroundWorker.ReportProgress(0, _sisMsg.getMessage("StatusColon") + faultString + "\n");
                    returnString = "-1";
                }
            }
            catch (Exception ex)
            {
                // Reached when the reply is not well-formed XML, including an empty string, or
                // when the debug save fails; the raw reply is logged, the run is marked failed and
                // "-1" is returned.
                _customLogger.LogException(ex);
                _customLogger.Log("QUATETRO tracker -- bad soap response " + soapResponse, Category.Debug, Priority.High);
                _isDownloadSuccess = false;
                _webViewModel.SimpleBackgroundWorker.ReportProgress(0, _sisMsg.getMessage("StatusColon") + xmldoc.InnerText + "\n" + _sisMsg.getMessage("UploadFailed") + "\n");
                Console.WriteLine(ex.InnerException);
                returnString = "-1";
            }
            return returnString;
        }
        #endregion Methods
    }
}

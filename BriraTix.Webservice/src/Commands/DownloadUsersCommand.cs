/*
 * Runs a user sync against a web service. The sync uploads new users, posts a SOAP request for
 * students, parses the reply and saves it to the database, then refreshes the shared user, group
 * and tree collections. Progress is shown in a child window. Execute checks the proxy settings and
 * connectivity first, and shows the download window only when both pass. It then either runs the
 * BackgroundWorker or, while an automatic course download window is in progress, waits for
 * AutomaticDownloadEvent. Progress goes through ReportProgress to UpdateProgress, which appends
 * text to the shared "LMSsoapInfo" collection on the window's dispatcher. The _isDownloadSuccess
 * flag is shared by the worker, the event handler and the completion code, and it sets the status
 * image and the footer connection state.
 */
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Xml;
using System.Xml.Linq;
using BriraTix.Webservice.View;

namespace BriraTix.Webservice.Commands;

public class DownloadUsersCommand : IDownloadUsersCommand
{
    #region Private Fields
    /// <summary>
    /// Resource keys assigned to the view model's StatusImage. They are not image paths.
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
    private readonly IUploadUsers _uploadUsers;
    private readonly IWebserviceViewModel _webViewModel;
    private readonly ISimpleSoap _ws;
    private BackgroundWorker _backgroundWorker;
    /// <summary>
    /// Shared success flag. Each run starts it as true, and any failing step sets it to false. It
    /// decides the final progress message, the status image and the footer Internet flag.
    /// </summary>
    private bool _isDownloadSuccess = true;
    /// <summary>
    /// Re-resolved from IMessages.ChildWindow before each use, so it follows whichever child window
    /// is current.
    /// </summary>
    private Window _objChildWindow;
    private CloseButtonHider _objHideorShowCloseButton;
    private string _webserviceDownloadUserText;
    #endregion

    #region Constructor
    /// <summary>
    /// Resolves its services from the container and sets the view model's title, subtitle and
    /// success image before any run starts.
    /// </summary>
    public DownloadUsersCommand(IContainerProvider containerProvider, IRegionManager rm,
        IWebserviceViewModel vm, IUploadUsers uploadUsers)
    {
        _containerProvider = containerProvider;
        _regionManager = rm;
        _webViewModel = vm;
        _uploadUsers = uploadUsers;
        _sisMsg = containerProvider.Resolve<IMessages>();
        _sisConfig = containerProvider.Resolve<IQuatetroConfig>();
        _sisReg = containerProvider.Resolve<IQuatetroRegistry>();
        _customLogger = containerProvider.Resolve<ICustomLogger>();
        _ws = containerProvider.Resolve<ISimpleSoap>("WS");
        _lmsStatusVm = containerProvider.Resolve<IWebserviceWeldaRexStatusViewModel>();

        _webViewModel.Title = WebserviceDownloadUserText;
        _webViewModel.WebserviceDownloadSubTitle = _sisMsg.getMessage("CheckingManager");
        _isDownloadSuccess = true;

        _webViewModel.StatusImage = DownloadSuccessImage;
    }
    #endregion

    #region Private Properties
    /// <summary>
    /// Looks up the "Download" message once and caches it for later reads.
    /// </summary>
    private string WebserviceDownloadUserText
    {
        get { return _webserviceDownloadUserText ??= _sisMsg.getMessage("Download"); }
    }
    #endregion

    #region ICommand Interface
    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object param)
    {
        return true;
    }

    /// <summary>
    /// Runs one sync. If the proxy settings or connectivity checks fail, it hands control to the
    /// proxy authentication command and returns without opening the download window.
    /// </summary>
    public void Execute(object param)
    {
        IAutomaticCourseUpdates autoUpdater = null;
        try
        {
            autoUpdater = _containerProvider.Resolve<IAutomaticCourseUpdates>();
            // Turns automatic course downloads off for the length of the sync. They are turned
            // back on in HandleAutoDownloadComplete, in the worker's completed handler, or here
            // when no sync is started.
            autoUpdater.ExecuteAutomaticCourseDownloads = false;

            _webViewModel.WebserviceDownloadSubTitle = _sisMsg.getMessage("CheckingManager");

            // Checks for incomplete proxy credentials. This matches a proxy with a user ID but no
            // password, or a password with no user ID. For example, Proxy "p", ProxyUserID "u" and
            // an empty ProxyPassword matches, so the user is asked for credentials.
            if ((!string.IsNullOrEmpty(_ws.Proxy) && !string.IsNullOrEmpty(_ws.ProxyUserID)
                                                 && string.IsNullOrEmpty(_ws.ProxyPassword))
                || (string.IsNullOrEmpty(_ws.ProxyUserID) && !string.IsNullOrEmpty(_ws.ProxyPassword)))
            {
                autoUpdater.ExecuteAutomaticCourseDownloads = true;
                // Records this command as the invoker, so the authentication step can run it again
                // afterwards.
                _ws.InvokingCommand = _containerProvider.Resolve<IDownloadUsersCommand>();
                _containerProvider.Resolve<IWebserviceProxyAuthenticationViewCommand>().Execute(null);
                return;
            }

            _lmsStatusVm.CheckNetConnectivity();
            // A remote server that cannot be reached through the proxy also sends the user to
            // proxy authentication.
            if (_lmsStatusVm.isRemoteServer && !_lmsStatusVm.isProxyConnected)
            {
                autoUpdater.ExecuteAutomaticCourseDownloads = true;
                _ws.InvokingCommand = _containerProvider.Resolve<IDownloadUsersCommand>();
                _containerProvider.Resolve<IWebserviceProxyAuthenticationViewCommand>().Execute(null);
                return;
            }

            // Resets the flag, because the same instance may run again after a failed sync.
            _isDownloadSuccess = true;

            _webViewModel.WebServiceIcon = "/BriraTix.Shell;component/Images/Icons-48/download%20icon-48.png";
            _webViewModel.StatusImage = DownloadSuccessImage;

            var showwebChildWindow = _containerProvider.Resolve<IShowChildWindow>();
            showwebChildWindow.InitializeChildWindow(_containerProvider, 400, 400, true, WindowStyle.SingleBorderWindow);
            // The region holds one view. Any view already in it is removed before the web service
            // view is added.
            IRegion region = _regionManager.Regions["CPRegionName"];

            var wsView = _containerProvider.Resolve<WebserviceView>();
            if (region.Views.Any())
            {
                region.Remove(region.Views.First());
            }

            region.Add(wsView);

            showwebChildWindow.PopupChildWindow();

            // Clears the shared log lines from an earlier run before new progress text is added.
            var lmsSoap = _containerProvider.Resolve<ObservableCollection<string>>("LMSsoapInfo");

            if (lmsSoap.Any())
            {
                lmsSoap.Clear();
            }

            // The worker is created once and reused on later runs, so its event handlers are
            // attached only once.
            if (_backgroundWorker == null)
            {
                _backgroundWorker = CreateBackGroundWorker();
            }

            _webViewModel.ButtonVisible = "Hidden";
            _webViewModel.CompleteImageVisible = "Hidden";
            _webViewModel.isContinueVisible = "Hidden";

            ShowDownloadDialog();
            
            // While an automatic course download is running, the sync is not started here. Fixed
            // status lines are shown at 50 percent, and completion waits for the automatic
            // download to publish its result.
            if (_containerProvider.Resolve<IAutomaticCourseUpdates>().AutoDownloadWindowInProgress)
            {
                UpdateProgress(50, _sisMsg.getMessage("WaitingForAutomaticCourseUpdates") + Environment.NewLine);
                UpdateProgress(50, _sisMsg.getMessage("UploadingNewUsers") + Environment.NewLine);
                UpdateProgress(50, _sisMsg.getMessage("DownloadingUsersPeriod") + Environment.NewLine);
                UpdateProgress(50, _sisMsg.getMessage("DownloadInserted") + Environment.NewLine);
                
                var eventAggregator = _containerProvider.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<AutomaticDownloadEvent>().Subscribe(HandleAutoDownloadComplete);
            }
            else
            {
                _backgroundWorker.RunWorkerAsync();
            }
        }
        catch (Exception e)
        {
            // On failure, automatic course downloads are switched back on, so they are not left
            // disabled.
            _customLogger.LogException(e);
            if (autoUpdater != null) autoUpdater.ExecuteAutomaticCourseDownloads = true;
        }
    }

    /// <summary>
    /// Shows the progress area and hides the child window's close button. The close button stays
    /// hidden until the worker's DoWork finishes.
    /// </summary>
    private void ShowDownloadDialog()
    {
        _webViewModel.isProgressVisible = "Visible";
        _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;

        if (_objChildWindow != null)
        {
            _objChildWindow.Closed += objChildWindow_Closed;
            // CloseButtonHider is built on the window's dispatcher thread, because it works on the
            // window.
            _objChildWindow.Dispatcher.BeginInvoke((Action)(() =>
            {
                _objHideorShowCloseButton = new CloseButtonHider(_objChildWindow);
                _objHideorShowCloseButton.Hide();
            }));
        }
    }
    /// <summary>
    /// Finishes a sync that waited on an automatic download. It uses the published success value in
    /// place of the worker's own run.
    /// </summary>
    private void HandleAutoDownloadComplete(bool success)
    {
        _isDownloadSuccess = success;

        var eventAggregator = _containerProvider.Resolve<IEventAggregator>();
        // Unsubscribes at once, so a later automatic download event does not complete this dialog
        // again.
        eventAggregator.GetEvent<AutomaticDownloadEvent>().Unsubscribe(HandleAutoDownloadComplete);

        var autoUpdater = _containerProvider.Resolve<IAutomaticCourseUpdates>();
        autoUpdater.ExecuteAutomaticCourseDownloads = true;

        if (_isDownloadSuccess)
        {
            _webViewModel.StatusImage = DownloadSuccessImage;
            // Reports through the worker even though the worker did not run, so progress takes the
            // same path into UpdateProgress.
            _backgroundWorker.ReportProgress(100, _sisMsg.getMessage("SyncStatusComplete"));
        }
        else
        {
            _webViewModel.StatusImage = DownloadFailedImage;
            _backgroundWorker.ReportProgress(0, _sisMsg.getMessage("FailedStatus"));
        }
        UpdateDialogCompletionStatus();
    }
    #endregion

    #region private Methods
    /// <summary>
    /// Builds a worker that reports progress and supports cancellation, with its work, progress and
    /// completion handlers attached.
    /// </summary>
    private BackgroundWorker CreateBackGroundWorker()
    {
        var backgroundWorker = new BackgroundWorker();
        backgroundWorker.DoWork += _backgroundWorker_DoWork;
        _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
        backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        backgroundWorker.ProgressChanged += _backgroundWorker1_ProgressChanged;
        backgroundWorker.WorkerReportsProgress = true;
        backgroundWorker.WorkerSupportsCancellation = true;
        return backgroundWorker;
    }

    /// <summary>
    /// Runs on a worker thread. It uploads new users first and then downloads them. Any exception
    /// marks the sync as failed instead of reaching RunWorkerCompleted as an error.
    /// </summary>
    private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        _customLogger.Log("QUATETRO tracker -- Beginning users update", Category.Info, Priority.High, GetType());
        try
        {
            _backgroundWorker.ReportProgress(5, $"{_sisMsg.getMessage("UploadingNewUsers")}{Environment.NewLine}");
            _uploadUsers.Upload();
            UserHandle();
        }
        catch (Exception serviceException)
        {
            _customLogger.LogException(serviceException);
            _isDownloadSuccess = false;
        }
        finally
        {
            // Shows the close button again on the window thread, whether the sync succeeded or
            // failed.
            _objChildWindow?.Dispatcher.BeginInvoke((Action)(() => { _objHideorShowCloseButton?.Show(); }));
        }

        // Reports 100 percent on success. On failure it reports 0 with the failure text.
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

        _customLogger.Log("QUATETRO tracker -- Finalizing users update", Category.Info, Priority.High, GetType());
    }

    /// <summary>
    /// Runs when the child window closes. It disposes the worker and clears the progress, log text,
    /// title and icon for the next use.
    /// </summary>
    private void objChildWindow_Closed(object sender, EventArgs e)
    {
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
    /// Logs a cancelled or faulted run. Only a normal finish updates the dialog and switches
    /// automatic course downloads back on.
    /// </summary>
    private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        if (e.Cancelled)
        {
            _customLogger.Log("GetUsersCommand background worker canceled before completion", Category.Exception, Priority.High);
        }
        else if (e.Error != null)
        {
            _customLogger.Log($"GetUsersCommand background worker error {e.Error}", Category.Exception, Priority.High);
        }
        else
        {
            UpdateDialogCompletionStatus();

            var containerProvider = _containerProvider;
            var autoUpdater = containerProvider.Resolve<IAutomaticCourseUpdates>();

            autoUpdater.ExecuteAutomaticCourseDownloads = true;
        }
    }
    /// <summary>
    /// Marks the dialog as finished by showing the buttons and completion image and hiding the
    /// progress. The finally block applies these settings even if the footer update throws.
    /// </summary>
    private void UpdateDialogCompletionStatus()
    {
        try
        {
            _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
            if (_objChildWindow != null)
            {
                _objChildWindow.Closed += objChildWindow_Closed;             
                _objChildWindow?.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // Copies the result to the footer connection view's Internet flag, if a view
                    // of the expected type with a matching data context is present.
                    var myView = _regionManager.Regions["FooterLmsConnection"].Views
                    .FirstOrDefault() as WebserviceWeldaRexStatusView;
                    var viewModel = myView?.DataContext as IWebserviceWeldaRexStatusViewModel;
                    if (viewModel == null) return;
                    viewModel.Internet = _isDownloadSuccess;
                }));
            }
        }
        catch (Exception serviceException)
        {
            _customLogger.LogException(serviceException);
        }
        finally
        {
            _webViewModel.ButtonVisible = "Visible";
            _webViewModel.CompleteImageVisible = "Visible";
            _webViewModel.isProgressVisible = "Hidden";
        }
    }

    /// <summary>
    /// Passes the worker's percentage and text to UpdateProgress on the UI side.
    /// </summary>
    private void _backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        var soap = e.UserState as string;
        int percentageChange = e.ProgressPercentage;

        UpdateProgress(percentageChange, soap);
    }

    /// <summary>
    /// Sets the progress bar and title and appends the text as a line in the shared log collection.
    /// This work is posted to the window dispatcher, and nothing happens if there is no child
    /// window.
    /// </summary>
    private void UpdateProgress(int percentageChange, string textUpdate)
    {
        try
        {
            _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
            if (_objChildWindow != null)
            {
                _objChildWindow.Closed += objChildWindow_Closed;

                _objChildWindow?.Dispatcher.BeginInvoke((Action)(() =>
                {
                    _webViewModel.Progress = percentageChange;
                    _webViewModel.Title = _sisMsg.getMessage("DownloadingUsers");

                    // An empty string only moves the progress bar and adds no log line. A null
                    // text adds an empty line.
                    if (textUpdate == "") return;

                    var newLine = new Run { Text = textUpdate ?? "", FontWeight = FontWeights.Bold, FontSize = 14 };

                    var lmsSoap = _containerProvider.Resolve<ObservableCollection<string>>("LMSsoapInfo");
                    lmsSoap.Add(newLine.Text);


                }));
            }
        }
        catch (Exception e)
        {
            _customLogger.LogException(e);
        }
    }


    /// <summary>
    /// Treats a reply as valid unless it contains the literal "ERROR:\n". An error reply reports
    /// the failure and marks the sync and the Internet connection as failed.
    /// </summary>
    private bool IsSoapResponseValid(string soapResponse)
    {
        bool isValid = false;

        if (soapResponse.Contains("ERROR:\n"))
        {
            _sisConfig.IsConnectedToInternet = false;
            _backgroundWorker.ReportProgress(50, soapResponse + "\n" + _sisMsg.getMessage("StatusProblem") + "\n" +
                                                 _sisMsg.getMessage("DownloadFailed") + "\n");
            soapResponse = "-1";
            _isDownloadSuccess = false;
            _customLogger.Log( soapResponse + "\n" + _sisMsg.getMessage("StatusProblem") + "\n" +
                                    _sisMsg.getMessage("DownloadFailed") + "\n", Category.Exception, Priority.High);
        }
        else
        {
            isValid = true;
        }

        return isValid;
    }

    /// <summary>
    /// Sets the request handle to a Students element, posts it, and passes a valid reply on to
    /// HandleResponse.
    /// </summary>
    private void UserHandle()
    {
        _ws.WebserviceHandle = "<Students />";
        _backgroundWorker.ReportProgress(10, _sisMsg.getMessage("DownloadingUsersPeriod"));
        string soapResponse = DoWebservice();

        if (IsSoapResponseValid(soapResponse)) 
        {
            HandleResponse(soapResponse); return; 
        }

        if (soapResponse == "-1")
        {
            _isDownloadSuccess = false;
            _backgroundWorker.ReportProgress(100, _sisMsg.getMessage("StatusProblem") + "\n" + _sisMsg.getMessage("DownloadFailed") + "\n");
             _customLogger.Log( _sisMsg.getMessage("StatusProblem") + "\n" + _sisMsg.getMessage("DownloadFailed"), Category.Exception, Priority.High);
        }
    }

    /// <summary>
    /// Builds the SOAP XML from the web service settings and posts it with the download timeout. It
    /// returns the raw reply text.
    /// </summary>
    public string DoWebservice()
    {
        _backgroundWorker.ReportProgress(0, _sisMsg.getMessage("PostingMessage"));
        string XMLSOAP = _ws.BuildSoapXML();
        return _ws.PostSoap(_ws.WebserviceUrl, XMLSOAP, _ws.DownloadTimeout);
    }

    /// <summary>
    /// Parses the reply, saves the students to the database, then reloads the user, group, tree and
    /// combo collections from the database. It returns "0" on success and "-1" on any exception,
    /// and an exception also marks the sync as failed.
    /// </summary>
    public string HandleResponse(string soapResponse)
    {
        XmlDocument xDoc = new XmlDocument();
        string res;

        try
        {
            //Avoiding control characters, & characters in worksite
            string sanitizedSoap = string.Join("", soapResponse.Where(c => !char.IsControl(c)));


            // Worksite text is decoded and then XML-escaped, so a raw ampersand and one already
            // written as an entity both end up as a single escaped ampersand. For example, "A & B"
            // and "A &amp; B" both become "A &amp; B". The lazy match stops at the first closing
            // tag, and because line breaks were already removed it also works on text that spanned
            // several lines.
            sanitizedSoap = System.Text.RegularExpressions.Regex.Replace(sanitizedSoap, @"<Worksite>(.*?)</Worksite>", m =>
            {
                // Each Worksite value is decoded and then escaped, so markup characters in it
                // cannot break the XML parse.
                string decoded = System.Net.WebUtility.HtmlDecode(m.Groups[1].Value);
                string escaped = System.Security.SecurityElement.Escape(decoded);
                return "<Worksite>" + escaped + "</Worksite>";
            });

            // Throws on malformed XML, which the catch below turns into a failed sync.
            xDoc.LoadXml(sanitizedSoap);

            res = "0";

            XElement inputElement = XElement.Parse(xDoc.InnerXml);

            if (inputElement.HasElements)
            {
                // A SOAP fault is raised as an exception carrying its faultstring, so it follows
                // the same failure path as a parse error.
                if (inputElement.Descendants("faultstring").Any())
                {
                    throw new Exception(inputElement.Descendants("faultstring").First().Value);
                }
            }

            _backgroundWorker.ReportProgress(20, _sisMsg.getMessage("StatusOK"));
            _backgroundWorker.ReportProgress(25, _sisMsg.getMessage("ParsingManagerResponse"));

            // Counts every Student element at any depth, for the progress text and the log.
            int count = inputElement.Descendants("Student").Count();

            _backgroundWorker.ReportProgress(30, _sisMsg.getMessage("NumberOfUsersFound") + count + "\n" + _sisMsg.getMessage("DownloadInserted"));

            _customLogger.Log($"QUATETRO tracker -- Download Users. Count: {count}, URL: {_ws.Url}", Category.Info, Priority.High);

            var dbUser = _containerProvider.Resolve<IDbUser>("DBuser");
            // The whole parsed reply is handed to the database layer, which saves it.
            dbUser.SaveToDB(inputElement);

            _backgroundWorker.ReportProgress(50, "");

            // The bound collections are changed on the application dispatcher thread. Invoke
            // blocks the worker until the reload is done.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                ObservableCollection<IDbUser> UserList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList");
                ObservableCollection<IDbUser> ManageUserList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("ManageUserList");

                UserList.Clear();
                ManageUserList.Clear();

                ObservableCollection<IDbUser> dbResponse =
                                    _containerProvider.Resolve<IDbUser>("DBuser").GetUsersFromDB();

                //Below code updates user/group list with a progress update

                var userCount = dbResponse.Count();
                // Starts at 1, so the last user reports exactly 100.
                var currentIteration = 1;

                foreach (IDbUser user in dbResponse)
                {
                    UserList.Add(user);
                    ManageUserList.Add(user);
                    // Maps user progress onto the range 50 to 100 with integer division. For 4
                    // users the reports are 62, 75, 87 and 100. With no users the loop does not
                    // run, so there is no division by zero.
                    _backgroundWorker.ReportProgress(50 + currentIteration * 50 / userCount, "");
                    currentIteration++;
                }

                _containerProvider.Resolve<IGroupList>("GroupList").LoadGroups();
                // If the group list is not an ObservableCollection of IDbGroup, the tree and combo
                // list are left as they are.
                if (_containerProvider.Resolve<IGroupList>("GroupList") is not
                    ObservableCollection<IDbGroup> dbGroupResponse)
                {
                    return;
                }

                var userTreeBuilding = _containerProvider.Resolve<IUserTreeBuilding>("UserTreeBuilding");
                var groupTreeList = _containerProvider.Resolve<ObservableCollection<IUserTreeItem>>("GroupTreeList");

                groupTreeList.Clear();
                // The tree is rebuilt from the groups and the refreshed users.
                groupTreeList.AddRange(userTreeBuilding.CreateGroupTreeCollection(dbGroupResponse, ManageUserList));

                // Keeps one name for each distinct GroupName in first-seen order, to fill the
                // combo list.
                var groups = dbGroupResponse.GroupBy(p => p.GroupName).Select(p => p.FirstOrDefault()?.GroupName);

                _containerProvider.Resolve<ObservableCollection<string>>("ComboGroupList").Clear();
                foreach (var s in groups.ToObservableCollection())
                {
                    _containerProvider.Resolve<ObservableCollection<string>>("ComboGroupList").Add(s);
                }
            });

            // Resets the progress bar to 0 after the reload.
            _backgroundWorker.ReportProgress(0, _sisMsg.getMessage("StatusOK") + "\n");
        }
        catch (Exception e)
        {
            _customLogger.LogException(e);
            _isDownloadSuccess = false;
            res = "-1";
            // Reports the exception message with the failure text at 100 percent.
            _backgroundWorker.ReportProgress(100, _sisMsg.getMessage("StatusColon") + e.Message + "\n" +
                                                  _sisMsg.getMessage("DownloadFailed") + "\n");
            Console.WriteLine(e.InnerException);
        }

        return res;
    }
    #endregion
}

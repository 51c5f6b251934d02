/*
 * Runs an automatic sync on a BackgroundWorker. It uploads local users, posts a SOAP request for
 * the user list, stores the parsed students and rebuilds the UI user, group and combo collections,
 * then asks the course downloader for courses. Progress goes out through
 * AutomaticDownloadProgressEvent, and on completion AutomaticDownloadEvent publishes the shared
 * _isDownloadSuccess flag. DoWork resets that flag to true and any failing step clears it, so one
 * failure anywhere makes the run fail; exceptions are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Events;
using Prism.Ioc;


using BriraTix.Core.Events;
using System.Security;


namespace BriraTix.Webservice.Commands
{
    public class AutomaticDownloadCoursesAndUsersCommand : IAutomaticDownloadCoursesAndUsersCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages _sisMsg;
        private readonly IUploadUsers _uploadUsers;
        private readonly ISimpleSoap _ws;
        private readonly IDownloadCourses _downloadCourses;
        private readonly IDownloadUsers _downloadUsers;
        private readonly IEventAggregator _eventAggregator;
        private readonly IQuatetroConfig _sisConfig;
        /// <summary>
        /// Written on the worker thread by every step and read in RunWorkerCompleted, which
        /// BackgroundWorker raises only after DoWork has returned.
        /// </summary>
        private bool _isDownloadSuccess;

        /// <summary>
        /// One worker is reused across Execute calls; its handlers are attached once, in
        /// CreateBackGroundWorker.
        /// </summary>
        private BackgroundWorker _backgroundWorker;

        public AutomaticDownloadCoursesAndUsersCommand(IContainerProvider containerProvider,
            IUploadUsers uploadUsers, IDownloadCourses downloadCourses, IMessages sisMessage, IDownloadUsers downloadUsers,
            IEventAggregator eventAggregator, ICustomLogger customLogger, ISimpleSoap simpleSoap, IQuatetroConfig sisConfig)
        {
            _containerProvider = containerProvider;
            _sisMsg = sisMessage;
            _uploadUsers = uploadUsers;
            _downloadCourses = downloadCourses;
            _downloadUsers = downloadUsers;
            _customLogger = customLogger;
            _ws = simpleSoap;
            _sisConfig = sisConfig;
            _eventAggregator = eventAggregator;
            _isDownloadSuccess = true;
            // The field is always null at this point in the constructor, so a worker is always
            // created here.
            if (_backgroundWorker == null)
            {
                _backgroundWorker = CreateBackGroundWorker();
            }
        }

        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            // RunWorkerAsync throws InvalidOperationException while the worker is still busy; that
            // is caught and only logged, so an Execute during a running sync starts nothing.
            try
            {
                if (_backgroundWorker == null)
                {
                    _backgroundWorker = CreateBackGroundWorker();
                }
                // Start the asynchronous operation.
                _backgroundWorker.RunWorkerAsync();
            }
            catch (Exception e)
            {
                _customLogger.LogException(e);
            }
        }

        //BackGround worker initializing
        private BackgroundWorker CreateBackGroundWorker()
        {
            var worker = new BackgroundWorker();
            worker.DoWork += _backgroundWorker_DoWork;
            worker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
            worker.ProgressChanged += _backgroundWorker_ProgressChanged;
            // Must be true, or every ReportProgress call made by the steps below throws
            // InvalidOperationException.
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            return worker;
        }

        private void _backgroundWorker_ProgressChanged(object sender,
            ProgressChangedEventArgs e)
        {
            // Some steps pass "" just to move the bar; a non-string state gives a null Status.
            var status = e.UserState as string;
            // Report real progress to main view
            var percentage = e.ProgressPercentage;
            _eventAggregator.GetEvent<AutomaticDownloadProgressEvent>()
                .Publish(new AutomaticDownloadProgressEventArgs { Status = status, Percent = percentage });
        }


        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            // Reset per run so a failure from a previous run does not carry over.
            _isDownloadSuccess = true;
            try
            {
                // Local users are uploaded before the user list is fetched (once, in UploadUsers).
                // The course check runs last.
                UploadUsers();
                CheckForNewCourses();
            }
            catch (Exception exception)
            {
                _customLogger.LogException(exception);
            }
        }
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // DoWork catches everything, so e.Error stays null and success is conveyed only by
                // this flag.
                _eventAggregator.GetEvent<AutomaticDownloadEvent>().Publish(_isDownloadSuccess);
            }
            catch (Exception exception)
            {
                _customLogger.LogException(exception);
            }
        }

        /// <summary>
        /// A response counts as failed only if it contains the literal "ERROR:\n"; it then marks
        /// the config offline, reports at 50%, clears the success flag and logs. A null response
        /// throws here and is handled by the caller's catch.
        /// </summary>
        private bool IsSoapResponseValid(string soapResponse)
        {
            var result = false;
            if (soapResponse.Contains("ERROR:\n"))
            {
                _sisConfig.IsConnectedToInternet = false;
                _backgroundWorker.ReportProgress(50,
                    soapResponse + "\n" + _sisMsg.getMessage("StatusProblem") + "\n" +
                    _sisMsg.getMessage("DownloadFailed") + "\n");
                _isDownloadSuccess = false;
                // Only the local copy changes, so the logged text starts with "-1" instead of the
                // response.
                soapResponse = "-1";
                _customLogger.Log(soapResponse + "\n" + _sisMsg.getMessage("StatusProblem") + "\n" +
                                           _sisMsg.getMessage("DownloadFailed") + "\n", Category.Exception,
                    Priority.High);
            }
            else
            {
                result = true;
            }
            return result;
        }

        private void DownloadUsers()
        {
            try
            {
                _downloadUsers.GetUsers();
            }
            catch (Exception ex)
            {
                _isDownloadSuccess = false;
                _customLogger.LogException(ex);
            }
        }


        private void CheckForNewCourses()
        {
            try
            {
                // Combined with the earlier steps' result, so a failed learner step stays a
                // failure. The worker is passed by ref so GetCourses can report progress on it.
                _isDownloadSuccess &= _downloadCourses.GetCourses(ref _backgroundWorker);

            }
            catch (Exception e)
            {

                _isDownloadSuccess = false;
                _customLogger.LogException(e);
                // Failure is reported at 100% because this is the last step of the run.
                _backgroundWorker.ReportProgress(100,
                    _sisMsg.getMessage("StatusProblem") + "\n" +
                    _sisMsg.getMessage("DownloadFailed") + "\n");

            }
        }


        private void UploadUsers()
        {
            try
            {
                // Local users are uploaded first so the list fetched afterwards already includes
                // them.
                _backgroundWorker.ReportProgress(5,
                    Environment.NewLine + _sisMsg.getMessage("UploadingNewUsers") + Environment.NewLine);
                _uploadUsers.Upload(); //upload users to Manager

                var soapResult = "";
                // BuildSoapXML takes no arguments, so the request comes from _ws state such as
                // this handle; it must be set before DoWebserviceForUser.
                _ws.WebserviceHandle = "<Students />";
                _backgroundWorker.ReportProgress(10, _sisMsg.getMessage("DownloadingUsersPeriod"));
                soapResult = DoWebserviceForUser();

                if (IsSoapResponseValid(soapResult))
                    HandleResponseForUsers(soapResult);
                else
                    _backgroundWorker.ReportProgress(50,
                        _sisMsg.getMessage("StatusProblem") + "\n" +
                        _sisMsg.getMessage("DownloadFailed") + "\n");
            }
            catch (Exception ex)
            {
                _backgroundWorker.ReportProgress(50,
                    _sisMsg.getMessage("StatusProblem") + "\n" +
                    _sisMsg.getMessage("DownloadFailed") + "\n");
                _isDownloadSuccess = false;
                _customLogger.LogException(ex);
            }
        }

        private string DoWebserviceForUser()
        {
            // Progress 0 restarts the bar for the posting phase.
            _backgroundWorker.ReportProgress(0, _sisMsg.getMessage("PostingMessage"));
            var soapStr = _ws.BuildSoapXML();      
            return _ws.PostSoap(_ws.WebserviceUrl, soapStr, _ws.DownloadTimeout);
        }

        /// <summary>
        /// Parses the user response, saves it to the database and refreshes the UI lists; returns
        /// "0" on success and "-1" if any step throws.
        /// </summary>
        private string HandleResponseForUsers(string soapResponse)
        {
            var responseXmlDoc = new XmlDocument();
            string result;
            try
            {
                //remove control characters
                soapResponse = new string(soapResponse.Where(c => !char.IsControl(c)).ToArray());
                //Remove HTML from Worksite
                soapResponse = Regex.Replace(soapResponse, @"<Worksite>(.*?)</Worksite>", match =>
                {
                    var clean = SecurityElement.Escape(WebUtility.HtmlDecode(match.Groups[1].Value));
                    return $"<Worksite>{clean}</Worksite>";
                });

                // Malformed XML throws XmlException here and goes to the failure path.
                responseXmlDoc.LoadXml(soapResponse);
                result = "0";

                var xroot = XElement.Parse(responseXmlDoc.InnerXml);
                // A SOAP fault is turned into an exception so its faultstring is reported through
                // the same catch.
                if (xroot.HasElements && xroot.Descendants("faultstring").Any())
                {
                    throw new Exception(xroot.Descendants("faultstring").First().Value);
                }
                _backgroundWorker.ReportProgress(10, _sisMsg.getMessage("StatusOK"));
                _backgroundWorker.ReportProgress(15, _sisMsg.getMessage("ParsingManagerResponse"));
                // Counts Student elements at any depth in the response.
                var userCount = xroot.Descendants("Student").Count();
                _backgroundWorker.ReportProgress(20, _sisMsg.getMessage("NumberOfUsersFound") + userCount + "\n" + _sisMsg.getMessage("DownloadInserted"));
                _customLogger.Log("QUATETRO tracker -- Download Users. Count: " + userCount + ", URL: " + _ws.Url, Category.Info, Priority.High);

                var dbUser = _containerProvider.Resolve<IDbUser>("DBuser");
                dbUser.SaveToDB(xroot);
                _backgroundWorker.ReportProgress(25, "");
                // Invoke is synchronous, so the worker waits while the collections are rebuilt on
                // the UI dispatcher thread.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var userList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList");
                    var manageUserList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("ManageUserList");
                    userList.Clear();
                    manageUserList.Clear();
                    var usersFromDb = _containerProvider.Resolve<IDbUser>("DBuser").GetUsersFromDB();
                    var usersFromDbCount = usersFromDb.Count();
                    var index = 1;
                    foreach (var user in usersFromDb)
                    {
                        userList.Add(user);
                        manageUserList.Add(user);
                        // Maps the users onto 50–100% with integer division; with 4 users: 62, 75,
                        // 87, 100. An empty result skips the loop, so no division by zero occurs.
                        _backgroundWorker.ReportProgress(50 + index * 50 / usersFromDbCount, "");
                        index++;
                    }

                    _containerProvider.Resolve<IGroupList>("GroupList").LoadGroups();
                    // If the registered group list is not an ObservableCollection<IDbGroup>, the
                    // cast yields null and the tree and combo lists are left unchanged.
                    var groups = _containerProvider.Resolve<IGroupList>("GroupList") as ObservableCollection<IDbGroup>;
                    if (groups == null)
                    {
                        return;
                    }

                    var treeBuilding = _containerProvider.Resolve<IUserTreeBuilding>("UserTreeBuilding");
                    var groupTreeList = _containerProvider.Resolve<ObservableCollection<IUserTreeItem>>("GroupTreeList");
                    groupTreeList.Clear();
                    groupTreeList.AddRange(treeBuilding.CreateGroupTreeCollection(groups, manageUserList));

                    // Keeps one entry per group name, in the order names first appear.
                    var groupNames = groups.GroupBy(p => p.GroupName).Select(p => p.FirstOrDefault().GroupName);
                    _containerProvider.Resolve<ObservableCollection<string>>("ComboGroupList").Clear();
                    foreach (var groupName in ObservableCollectionHelper.ToObservableCollection(groupNames))
                    {
                        _containerProvider.Resolve<ObservableCollection<string>>("ComboGroupList").Add(groupName);
                    }
                }));
                // Resets the bar to 0 after a successful user refresh.
                _backgroundWorker.ReportProgress(0, _sisMsg.getMessage("StatusOK")+"\n");

            }
            catch (Exception exception)
            {
                _customLogger.LogException(exception);
                _isDownloadSuccess = false;
                // Failures from parsing, saving or the UI refresh all end here with "-1".
                result = "-1";
                _backgroundWorker.ReportProgress(50,
                _sisMsg.getMessage("StatusColon") + exception.Message + "\n" +
                _sisMsg.getMessage("DownloadFailed") + "\n");
                _customLogger.Log(_sisMsg.getMessage("StatusColon") + exception.Message + "\n" +
                    _sisMsg.getMessage("DownloadFailed") + "\n", Category.Exception,
                    Priority.High);
            }
            return result;
        }
    }
}

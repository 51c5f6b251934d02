/*
 * Drives the report results dialog: it adds its own view to CPRegionName when built, turns the
 * export status in IResults into label, button and visibility text, and starts two background
 * jobs. ShowExportReports asks for a folder and runs ExportReport on a task while a progress
 * dialog opens; SaveDownloadedRecords zips a temporary folder on its own STA thread and reports
 * the outcome to a status dialog. Changed properties reach the view through RaisePropertyChanged
 * by name.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.IO.Compression;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Reports.Model;
using BriraTix.Reports.Module;
using BriraTix.Reports.View;
using Microsoft.Win32;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Reports.ViewModel {
    //Provides the view model for the ReportsGetReportsView
    public class ReportsGetReportsViewModel : ObservableObject, IReportsGetReportsViewModel
    {
        private readonly IContainerProvider  _containerProvider;
        private readonly IRegionManager      _regionManager;
        private readonly IQuatetroConfig       _quatetroConfig;
        private readonly IMessages           _messages;
        private readonly IShowChildWindow    _showChildWindow;
        private readonly IReportsGetDBData   _reportsGetDBData;
        private readonly IResults            _results;
        private readonly IXmlDataFileSerializer _dataFileSerializer;
        private readonly IExcelWriter          _excelWriter;
        /// <summary>
        /// Holds the last thread started by SaveDownloadedRecords.
        /// </summary>
        private Thread? downloadZipThread;

        /// <summary>
        /// Copied from IResults by SetupForGetData and read by UpdateLabel for the range label.
        /// </summary>
        private DateTime          _startDate;
        private DateTime          _endDate;

        public ObservableCollection<ReportResults> Results { get; }

        public string ReportResultLabelText     { get; set; } = string.Empty;
        public string ReportResultButtonText    { get; set; } = string.Empty;
        public string ReportAddendumText        { get; set; } = string.Empty;

        public bool    IsAddendumVisible        { get; set; }
        public Visibility ButtonVisibility      { get; set; } = Visibility.Hidden;
        public Visibility AddendumButtonVisibility      { get; set; } = Visibility.Hidden;

        /// <summary>
        /// Setting the same value does nothing; a change updates IsAddendumVisible and rewrites the
        /// addendum text through InvalidateMSG.
        /// </summary>
        public bool AddendumVisible
        {
            get => IsAddendumVisible;
            set
            {
                if(value==IsAddendumVisible) return;
                IsAddendumVisible = value;
                RaisePropertyChanged("AddendumVisible");
                InvalidateMSG();
            }
        }

        public bool    IsOtherRecordVisible     { get; set; } = true;

        public int CurrentCount { get; set; } = 0;

        public int TotalCount { get; set; } = 0;

        public string CurrentExport { get; set; } = "";

        /// <summary>
        /// Each read builds a new RelayCommand.
        /// </summary>
        public ICommand? ReportsGetReportsExportToCSV   => new RelayCommand(this.ShowExportReports);
        public ICommand? ReportsDownloadZipRecords      => new RelayCommand(this.SaveDownloadedRecords);
        public ICommand? ReportsGetReportsClose         => new RelayCommand(this.OnClose);

        /// <summary>
        /// The text comes from the resource strings, not from IMessages.
        /// </summary>
        public string BodyText
        {
            get => strings.ReportRosterText;
        }

        public ReportsGetReportsViewModel(IContainerProvider containerProvider, IRegionManager regionManager, IQuatetroConfig quatetroConfig, IMessages messages,
            IShowChildWindow showChildWindow, IReportsGetDBData reportsGetDBData, IResults results, IXmlDataFileSerializer dataFileSerializer, IExcelWriter excelWriter)
        {
            _containerProvider  = containerProvider;
            _regionManager      = regionManager;
            _quatetroConfig       = quatetroConfig;
            _messages           = messages;
            _showChildWindow    = showChildWindow;
            _reportsGetDBData   = reportsGetDBData;
            _results            = results;
            _dataFileSerializer = dataFileSerializer;
            _excelWriter        = excelWriter;

            // Results is read from IResults once here, so it shows whatever collection that
            // property returned at construction.
            Results = _results.Results;

            // The view is only shown when CPRegionName exists; the view model is still built
            // without it.
            if(_regionManager.Regions.ContainsRegionWithName("CPRegionName")){
                _regionManager.Regions["CPRegionName"].Add(_showChildWindow.ShowChildWindow(_containerProvider, ReportsGetReportsView.NAME, this));
            }
        }

        private void UpdateLabel()
        {
            // Short dates use the current thread culture, and the two strings fill the {0} and {1}
            // slots of the label message.
            var beginDate = _startDate.ToShortDateString();
            var endDate   = _endDate.ToShortDateString();

            ReportResultLabelText = string.Format(_messages.getMessage("ReportRosterReportLabelText"), beginDate, endDate);
        }

        /// <summary>
        /// Used when no database connection or configuration is usable: it shows a single OK button
        /// and hides the addendum and other-record parts, raising each changed property so the
        /// bindings update.
        /// </summary>
        private void SetupForGetData()
        {
            _startDate            = _results.InputStartDate;
            _endDate              = _results.InputEndDate;
            ReportResultLabelText = _messages.getMessage("ReportsGetReportsClose");
            ReportResultButtonText= _messages.getMessage("OK");
            ButtonVisibility      = Visibility.Visible;
            AddendumButtonVisibility   = Visibility.Collapsed;
            IsAddendumVisible     = false;
            IsOtherRecordVisible  = false;

            RaisePropertyChanged("ReportResultLabelText");
            RaisePropertyChanged("ReportResultButtonText");
            RaisePropertyChanged("ButtonVisibility");
            RaisePropertyChanged("AddendumButtonVisibility");
            RaisePropertyChanged("IsAddendumVisible");
            RaisePropertyChanged("IsOtherRecordVisible");
        }

        public void SetByResultsStatus()
        {
            // Statuses not listed leave the dialog unchanged. Only Success shows the addendum
            // button and refreshes its text; the failure cases reuse the button text field for
            // their message.
            switch(_results.ExportStatus)
            {
                case ExportStatus.Success:
                    UpdateLabel();
                    ReportResultButtonText = _messages.getMessage("ExportFinished");
                    IsOtherRecordVisible   = true;
                    AddendumButtonVisibility   = Visibility.Visible;
                    RaisePropertyChanged("ReportResultLabelText");
                    RaisePropertyChanged("ReportResultButtonText");
                    RaisePropertyChanged("IsOtherRecordVisible");
                    RaisePropertyChanged("AddendumButtonVisibility");
                    InvalidateMSG();
                    break;
                case ExportStatus.FailureNoData:
                    UpdateLabel();
                    ReportResultButtonText = _messages.getMessage("NoRecordInDateRange");
                    IsOtherRecordVisible   = true;
                    RaisePropertyChanged("ReportResultLabelText");
                    RaisePropertyChanged("ReportResultButtonText");
                    RaisePropertyChanged("IsOtherRecordVisible");
                    break;
                case ExportStatus.FailureWithMessage:
                    ReportResultLabelText = _messages.getMessage("ErrorOccurred");
                    ReportResultButtonText= _results.ErrorMessage;
                    IsOtherRecordVisible  = true;
                    RaisePropertyChanged("ReportResultLabelText");
                    RaisePropertyChanged("ReportResultButtonText");
                    RaisePropertyChanged("IsOtherRecordVisible");
                    break;
                case ExportStatus.FailureNoDBConnection:
                case ExportStatus.FailureIncorrectDBConf:
                    SetupForGetData();
                    break;
            }
        }

        private void InvalidateMSG(){
            if(!IsAddendumVisible){
                ReportAddendumText = _messages.getMessage("ReportAddendum");
            }else{
                ReportAddendumText = _messages.getMessage("NoReportAddendum");
            }
            RaisePropertyChanged("ReportAddendumText");
        }

        public void SaveDownloadedRecords(){
            //Create a SaveFileDialog to create and save the zip file
            var dlg = new SaveFileDialog
            {
                FileName   = $"UncompressedXMLResults_{_results.InputStartDate.Year}_{_results.InputStartDate.Month}_{_results.InputStartDate.Day}_to_{_results.InputEndDate.Year}_{_results.InputEndDate.Month}_{_results.InputEndDate.Day}", 
                DefaultExt = ".zip", 
                Filter     = "Zipped XML Files (*.zip)|*.zip"
            };

            // One view model instance is shared by the worker thread and the status dialog, so the
            // outcome the thread sets appears in that dialog. Date parts in the file name are not
            // zero-padded: month 3 and day 7 give _3_7.
            var viewModel = _containerProvider.Resolve<IDownloadZipRecordsViewModel>();
            //Create a thread for file access handling; the status dialog is told how the zip ended
            Action ma = () =>
            {
                // A false result (cancel or empty name) calls neither SetSuccess nor SetFailure,
                // so the dialog stays in its loading state; any exception turns into SetFailure.
                try
                {
                    if (CreateFileContents(dlg))
                        Application.Current.Dispatcher.Invoke(viewModel.SetSuccess);
                }
                catch (Exception)
                {
                    Application.Current.Dispatcher.Invoke(viewModel.SetFailure);
                }
            };
            
            Thread downloadThread = new(ma.Invoke);
            // STA is needed because the save dialog is shown from this thread inside
            // CreateFileContents.
            downloadThread.SetApartmentState(ApartmentState.STA);
            downloadThread.Start();
            downloadZipThread = downloadThread;

            //Create a popup window telling the user the download has finished
            IRegion region;

            var reportsDownloadFinishedView = new DownloadZipRecords(viewModel, _containerProvider.Resolve<IQuatetroConfig>());
            region = _regionManager.Regions.ContainsRegionWithName("CPRegionName") ? _regionManager.Regions["CPRegionName"] : _regionManager.Regions["AlchemyShellCPRegion"];
            region.Add(_showChildWindow.ShowChildWindow(_containerProvider, reportsDownloadFinishedView.GetType().FullName!, reportsDownloadFinishedView, _messages.getMessage("Downloading")));
            // The thread link and loading state are set on the same view model that the dialog
            // uses as its DataContext.
            viewModel.LinkThread(downloadThread);
            // When this method runs on the UI thread, the worker's Dispatcher.Invoke calls wait
            // until it returns, so SetLoading runs before SetSuccess or SetFailure even though the
            // thread started earlier.
            viewModel.SetLoading();
        }

        /// <summary>
        /// Does nothing and returns false if the user cancels or leaves the name empty. An existing
        /// zip is deleted first, because CreateFromDirectory throws when the target file exists.
        /// </summary>
        public bool CreateFileContents(SaveFileDialog dlg)
        {
            if (dlg.ShowDialog() == true)
            {
                // The zip holds whatever is already in this temp folder; CreateDirectory makes an
                // empty one if it is missing, so the zip step does not fail on a missing folder.
                var xmlPath = Path.GetTempPath() + "UncompressedXMLDownloadResults";
                var zipPath = dlg.FileName;
                if (string.IsNullOrEmpty(zipPath))
                    return false;
                
                Directory.CreateDirectory(xmlPath);
                if (File.Exists(zipPath))
                    File.Delete(zipPath);
                ZipFile.CreateFromDirectory(Path.GetTempPath() + "UncompressedXMLDownloadResults", zipPath);
                return true;
            }
            return false;
        }

        public void ShowExportReports()
        {
            var dialog = new OpenFolderDialog();

            // A cancelled dialog or no folder name ends here without starting an export.
            if (dialog.ShowDialog() != true)
                return;
            
            var path = dialog.FolderName;
            if(path == null)
                return;

            // The export runs without being awaited; the progress dialog below opens at the same
            // time. If the export fails, the dialog is closed and the error is shown.
            Task.Factory.StartNew(() => ExportReport(path)).ContinueWith(t => Application.Current.Dispatcher.Invoke(() =>
            {
                OnClose();
                // GetBaseException unwraps the task's AggregateException, so the message box shows
                // the inner error.
                MessageBox.Show(t.Exception!.GetBaseException().Message, _messages.getMessage("ErrorOccurred"));
            }), TaskContinuationOptions.OnlyOnFaulted);

            // Without CPRegionName the export still runs, but no progress dialog is shown.
            if(_regionManager.Regions.ContainsRegionWithName("CPRegionName")){
                var viewModel = _containerProvider.Resolve<IReportsGetDBDataViewModel>();
                _regionManager.Regions["CPRegionName"].Add(_showChildWindow.ShowChildWindow(_containerProvider, ReportsGetDBDataView.NAME, viewModel, _messages.getMessage("ExportReport"), 160, 480f));
                // SetExporting is called after the view is added, on the same instance the dialog
                // binds to.
                viewModel.SetExporting();
            }
        }

        public void OnClose()
        {
            if(_regionManager.Regions.ContainsRegionWithName("CPRegionName")){
                var region =  _regionManager.Regions["CPRegionName"];

                if(region.Views.Any()){
                    var view = region.Views.First();
                    region.Remove(view);
                }
            }

            _showChildWindow.CloseChildWindow(_containerProvider);
        }

        /// <summary>
        /// Does the same as OnClose: removes the first view in CPRegionName if there is one and
        /// closes the child window.
        /// </summary>
        public void OnDone()
        {
            if(_regionManager.Regions.ContainsRegionWithName("CPRegionName")){
                var region =  _regionManager.Regions["CPRegionName"];

                if(region.Views.Any()){
                    var view = region.Views.First();
                    region.Remove(view);
                }
            }

            _showChildWindow.CloseChildWindow(_containerProvider);
        }

        /// <summary>
        /// Treats zipPath as a directory, and the text before its first dot as the target folder:
        /// out.d gives out.
        /// </summary>
        public void SplitFile(string zipPath, int maxNum){
            var newDocPath = zipPath.Split(".")[0];
            Directory.CreateDirectory(newDocPath);

            var last = Directory.GetFiles(zipPath);
            // The ordinal sort compares character codes, so file10 sorts before file2.
            Array.Sort(last, delegate(string x, string y)
            {
                return String.Compare(x, y, StringComparison.Ordinal);
            });

            // The loop is inclusive, moving maxNum + 1 files, and then the last file is moved too:
            // with six files and maxNum 1, files 0, 1 and 5 move. The directory needs at least
            // maxNum + 2 files, otherwise an index is past the end or the last file has already
            // moved.
            for(int i = 0; i<= maxNum; i++){
                File.Move(last[i], newDocPath+"/"+Path.GetFileName(last[i]));
            }

            File.Move(last[^1], newDocPath+"/"+Path.GetFileName(last[^1]));
        }

        //Delegated method called asynchronously from show results command.
        public void ExportReport(string path)
        {
            // The resource value is passed to Deserialize as its path. The collection is cleared
            // before ExportAction writes, and this runs on the task from ShowExportReports, so a
            // throw here reaches the faulted continuation there.
            var courses  = _dataFileSerializer.Deserialize(Properties.Resources.CourseResultsXML);
            var dataRows = _reportsGetDBData.GetData(courses);
            _results.Results.Clear();
            _results.ExportAction(path, dataRows);
        }
    }
}

/*
 * Builds an Excel report for the date range held by the view model passed to Execute. First it
 * checks that Excel is registered. Then it asks the user where to save, copies a bundled workbook
 * template to that path and fills it with rows built from archived XML data for the range. The
 * finished file is then opened with its default shell handler.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Reports.Model;
using BriraTix.Reports.Module;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using Winforms = System.Windows.Forms;

namespace BriraTix.Reports.Commands
{
    public class ReportsGetReportCommand : IReportsGetReportCommand
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IRegionManager _regionManager;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly IShowChildWindow _showChildWindow;
        private readonly IQuatetroRegistry _sisReg;
        private readonly IMessages _msgCofig;
        private readonly ICustomLogger _customLogger;
        private readonly IXmlDataFileSerializer _serializer;
        private readonly IExcelWriter _excelWriter;

        public event EventHandler? CanExecuteChanged;

        public ReportsGetReportCommand(IContainerProvider containerProvider, IRegionManager rvr, IQuatetroConfig quatetroConfig, IShowChildWindow showChildWindow, IQuatetroRegistry sisReg, IMessages msgConfig, ICustomLogger customLogger, IXmlDataFileSerializer serializer, IExcelWriter excelWriter)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _quatetroConfig = quatetroConfig;
            _showChildWindow = showChildWindow;
            _sisReg = sisReg;
            _msgCofig = msgConfig;
            _customLogger = customLogger;
            _serializer = serializer;
            _excelWriter = excelWriter;
            // The locale is read once, at construction, so changes to the startup locale setting
            // after that do not reach the writer.
            _excelWriter.Locale = _quatetroConfig.getConfigValue("//startup//locale");
        }
        #region ICommand Members
        public bool CanExecute(object? param)
        {
            return true;
        }
        #endregion

        public void Execute(object? vm)
        {
            try
            {
                // The parameter must be the date-range view model; the start and end dates are
                // read from it before any dialog is shown.
                var reportDateRangeVM = (IReportsGetDateRangeViewModel)vm;
                string excelTemplateFileLocation;
                var sDate = reportDateRangeVM.StartDate;
                var eDate = reportDateRangeVM.EndDate;

                // Excel's ProgID must be registered; otherwise an information message is shown and
                // nothing is written.
                if (Type.GetTypeFromProgID("Excel.Application") == null)
                {
                    // The message box owner is the second loaded window, or null when fewer than
                    // two windows are loaded.
                    WPFMessageBox.Show(Application.Current.Windows.OfType<Window>().Where(w => w.IsLoaded).ElementAtOrDefault(1), _msgCofig.getMessage("TabReportsExcelNotInstalledText"), "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Closes the date-range popup before the save dialog opens.
                _showChildWindow.CloseChildWindow(_containerProvider);

                var saveFileDialog = new Winforms.SaveFileDialog()
                {
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    Title = "Save Report",
                    FileName = "Alchemy Player Report",
                    DefaultExt = "xlsx",
                    Filter = "Excel Workbook (*.xlsx)|*.xlsx",
                    FilterIndex = 0,
                    RestoreDirectory = true
                };

                // Cancelling the dialog returns without copying or writing anything.
                if (saveFileDialog.ShowDialog() != Winforms.DialogResult.OK)
                    return;

                // A case-insensitive match on the host process name picks the template path
                // relative to the current directory; otherwise it is resolved next to the
                // executing assembly.
                if (Process.GetCurrentProcess().ProcessName.ToUpper() == @"BriraTix.Shell.vshost".ToUpper())
                {
                    excelTemplateFileLocation = @Path.GetFullPath(@"..\lib\out\Quatetro\media\locale\en-US\Alchemy_Player_Reports_2020.xlsx");
                }
                else
                {
                    excelTemplateFileLocation = @Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"lib\out\Quatetro\media\locale\en-US\Alchemy_Player_Reports_2020.xlsx");

                }

                // The template overwrites any existing file at the chosen path, so the writer
                // always fills a fresh copy.
                File.Copy(excelTemplateFileLocation, saveFileDialog.FileName, overwrite: true);
                // The serializer reads from the QUATETRO_ARCHIVE folder under the registry data
                // location, and its directory must be set before rows are created.
                string xmlDirectory = Path.Combine(_sisReg.DataLocation, "QUATETRO_ARCHIVE");
                _serializer.XmlDirectory = xmlDirectory;
                var excelRows = _serializer.CreateExcelRows(sDate, eDate);
                // Rows and the same start and end dates are written into the copied template.
                _excelWriter.WriteTo(saveFileDialog.FileName, excelRows, sDate, eDate);
                Process.Start(new ProcessStartInfo(saveFileDialog.FileName) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // Any failure, including a missing template or a locked target file, is logged and
                // not reported to the user.
                _customLogger.LogException(ex);
            }
        }
    }
}

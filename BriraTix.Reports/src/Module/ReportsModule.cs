/*
 * Registers the reports commands, view models, the XML reader and the Excel writer with the Prism
 * container when the module loads; OnInitialized adds nothing after that.
 */
using BriraTix.Core.Interface;
using BriraTix.Reports.Commands;
using BriraTix.Reports.ViewModel;
using Prism.Ioc;
using Prism.Modularity;

namespace BriraTix.Reports.Module;

[Prism.Modularity.Module(ModuleName = "ReportsModule")]
public class ReportsModule : IModule
{
    /// <summary>
    /// Each Register call is transient, so every resolve builds a new instance; callers that need
    /// the same view model must pass one instance along.
    /// </summary>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.Register<IReportsGetReportCommand, ReportsGetReportCommand>();
        containerRegistry.Register<IReportsGetDateRangeViewCommand, ReportsGetDateRangeViewCommand>();
        containerRegistry.Register<IReportsGetDateRangeViewModel, ReportsGetDateRangeViewModel>();
        containerRegistry.Register<IXmlDataFileSerializer, XmlDataFileSerializer>();
        containerRegistry.Register<IExcelWriter, ExcelWriter>();
        containerRegistry.Register<IDownloadZipRecordsCommand, DownloadZipRecordsCommand>();
        containerRegistry.Register<IDownloadZipRecordsViewModel, DownloadZipRecordsViewModel>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
}

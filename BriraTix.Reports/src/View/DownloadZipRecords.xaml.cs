/*
 * Code-behind for the download status dialog that forwards the close button and each state change
 * to the IDownloadZipRecordsViewModel held as DataContext.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Interface;

namespace BriraTix.Reports.View;

/// <summary>
///     Interaction logic for DownloadZipRecords.xaml
/// </summary>
public partial class DownloadZipRecords
{
    /// <summary>
    /// Every member casts DataContext back, so it must stay the IDownloadZipRecordsViewModel set
    /// here.
    /// </summary>
    public DownloadZipRecords(IDownloadZipRecordsViewModel viewModel, IQuatetroConfig quatetroConfig) : base()
    {
        InitializeComponent();
        DataContext = viewModel;
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        ((IDownloadZipRecordsViewModel)DataContext).OnClose();
    }

    public void SetLoading()
    {
        ((IDownloadZipRecordsViewModel)DataContext).SetLoading();
    }

    public void SetSuccess()
    {
        ((IDownloadZipRecordsViewModel)DataContext).SetSuccess();
    }

    public void SetFailure()
    {
        ((IDownloadZipRecordsViewModel)DataContext).SetFailure();
    }

    public void LinkThread(Thread t)
    {
        ((IDownloadZipRecordsViewModel)DataContext).LinkThread(t);
    }
}

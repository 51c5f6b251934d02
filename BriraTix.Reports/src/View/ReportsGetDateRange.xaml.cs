/*
 * Code-behind for the date range picker that sets the configured locale on both date pickers and
 * asks the view model to validate on every date or text change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using BriraTix.Core.Interface;

namespace BriraTix.Reports.View;

/// <summary>
///     Interaction logic for ReportsGetDateRange.xaml
/// </summary>
public partial class ReportsGetDateRange : UserControl
{
    public ReportsGetDateRange(IReportsGetDateRangeViewModel viewModel, IQuatetroConfig quatetroConfig)
    {
        InitializeComponent();
        DataContext = viewModel;

        // Date pickers parse and show dates by their Language, so typed and displayed dates follow
        // the locale read from the startup configuration.
        var locale = XmlLanguage.GetLanguage(quatetroConfig.getConfigValue("//startup//locale"));
        DpStartDate.Language = locale;
        DpEndDate.Language   = locale;
    }

    private void DpStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
    {
        ((IReportsGetDateRangeViewModel)DataContext).Validate();
    }

    private void DpEndDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
    {
        ((IReportsGetDateRangeViewModel)DataContext).Validate();
    }

    private void PART_TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        ((IReportsGetDateRangeViewModel)DataContext).Validate();
    }
}

/*
 * Holds the chosen report date range, checks that it spans 0 to 31 days, and on OK hands itself to
 * the report command; closing removes the dialog from its region. Validate refreshes IsValid, the
 * warning visibility and its text for the bound view.
 */
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Reports.ViewModel;

//Provides the view model for the ReportsGetDateRangeView
public class ReportsGetDateRangeViewModel : ObservableObject, IReportsGetDateRangeViewModel
{
    /// <summary>
    /// Upper bound in whole days, inclusive: an end date 31 days after the start passes, 32 days
    /// fails.
    /// </summary>
    private const int MAX_DAYS_IN_FUTURE = 31;

    private readonly IContainerProvider _containerProvider;
    private readonly IRegionManager _regionManager;
    private readonly IQuatetroConfig _quatetroConfig;
    private readonly IMessages _messages;
    private readonly IReportsGetReportCommand _reportsGetReportCommand;
    private readonly IShowChildWindow _showChildWindow;

    private DateTime _startDate = DateTime.Now;
    public DateTime StartDate
    {
        get { return _startDate; } 
        set { 
            _startDate = value; 
            RaisePropertyChanged("StartDate");
            // Only the start date revalidates in its setter; EndDate is a plain property, so the
            // view's date and text change handlers call Validate for it.
            Validate();
        }
    }

    public DateTime EndDate { get; set; } = DateTime.Now;
    public string Locale => _quatetroConfig.getConfigValue("//startup//locale");
    public bool IsValid { get; set; } = true;
    public string ValidationText { get; set; } = string.Empty;
    public Visibility Visibility { get; set; } = Visibility.Hidden;

    public ICommand ReportsGetReportCommand => new RelayCommand(OnOK);
    public ICommand ReportsGetReportClose => new RelayCommand(OnClose);

    public ReportsGetDateRangeViewModel(IContainerProvider containerProvider, IRegionManager regionManager, IQuatetroConfig quatetroConfig, IMessages messages, 
        IReportsGetReportCommand reportsGetReportCommand, IShowChildWindow showChildWindow)
    {
        _containerProvider = containerProvider;
        _regionManager     = regionManager;
        _quatetroConfig      = quatetroConfig;
        _messages          = messages;
        _reportsGetReportCommand = reportsGetReportCommand;
        _showChildWindow   = showChildWindow;
    }

    public void Validate()
    {
        // Time of day is dropped, so start and end on the same day give 0 and pass.
        var diffInDays = (EndDate.Date - StartDate.Date).Days;
        IsValid = diffInDays >= 0 && diffInDays <= MAX_DAYS_IN_FUTURE;

        RaisePropertyChanged("IsValid");

        Visibility = IsValid ? Visibility.Hidden : Visibility.Visible;
        RaisePropertyChanged("Visibility");

        if (!IsValid)
        {
            // ValidationText is only updated when invalid; a negative span picks the order
            // message, any other failure the range message.
            ValidationText = diffInDays < 0 ? _messages.getMessage("StartDateBeforeEndDate") : _messages.getMessage("DateRangeExceeded");
            RaisePropertyChanged("ValidationText");
        }
    }

    public void OnOK()
    {
        // The command gets this view model only when the last Validate passed.
        if (!IsValid)
            return;

        _reportsGetReportCommand.Execute(this);
    }

    public void OnClose()
    {
        // Removes only the first view in CPRegionName, then closes the child window.
        if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
        {
            var region = _regionManager.Regions["CPRegionName"];

            if (region.Views.Any())
            {
                var view = region.Views.First();
                region.Remove(view);
            }
        }

        _showChildWindow.CloseChildWindow(_containerProvider);
    }
}

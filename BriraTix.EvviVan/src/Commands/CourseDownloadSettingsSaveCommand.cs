/*
 * Validates and saves the automatic course download settings held in a
 * CourseDownloadSettingsViewModel passed as the command parameter. When the schedule mode is
 * "range", the start and end times are parsed and checked; on failure the warning text goes into
 * the view model's Message and nothing is saved. Otherwise the times are normalized,
 * CourseDownloadSettings saves the data, the child window closes and the download timer is reset.
 * Any exception is logged and reported through the view model's Message.
 */
using BriraTix.EvviVan.Model;
using BriraTix.EvviVan.ViewModel;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.Globalization;

namespace BriraTix.EvviVan.Commands
{
  public class CourseDownloadSettingsSaveCommand : ICourseDownloadSettingsSaveCommand
  {
    public event EventHandler CanExecuteChanged;

    private readonly IContainerProvider _containerProvider;
    private readonly IMessages _msgConfig;
    private readonly ICustomLogger _customLogger;

    private readonly IQuatetroConfig _sisConfig;

    private const string RANGE = "range";
    private const string AM = "AM";
    private const string PM = "PM";
    public CourseDownloadSettingsSaveCommand(IContainerProvider containerProvider, IQuatetroConfig sisConfig, ICustomLogger customLogger)
    {
      _containerProvider = containerProvider;
      _customLogger = customLogger;
      _sisConfig = sisConfig;

      // The messages object is resolved once here and reused for the warnings and for the failure
      // message.
      _msgConfig = _containerProvider.Resolve<IMessages>();
    }

    public bool CanExecute(object parameter)
    {
      return true;
    }

    public void Execute(object parameter)
    {
      try
      {
        CourseDownloadSettings automaticCourseUpdatesModel = new CourseDownloadSettings(_customLogger);

        CourseDownloadSettingsViewModel courseDownloadSettingsViewModel = parameter as CourseDownloadSettingsViewModel;

        if (courseDownloadSettingsViewModel.RawSelectedAutomaticCourseUpdates.Equals(RANGE))
        {
          // Validate returns true when the input is invalid, so a true result stops the save.
          if (Validate(courseDownloadSettingsViewModel, out DateTime startTime, out DateTime endTime, out string errorType))
          {
            courseDownloadSettingsViewModel.Message = errorType;
            return;
          }

          // Example: hour 9, minute 30 and combo PM parse to 21:30; "h:mm" gives "9:30" and the
          // combo is appended, storing "9:30 PM".
          courseDownloadSettingsViewModel.SelectedAutomaticUpdatesStartTime = startTime.ToString("h:mm") + " " + courseDownloadSettingsViewModel.StartCombo;
          courseDownloadSettingsViewModel.SelectedAutomaticUpdatesEndTime = endTime.ToString("h:mm") + " " + courseDownloadSettingsViewModel.EndCombo;
        }

        // Save the course download settings.
        automaticCourseUpdatesModel.SaveData(courseDownloadSettingsViewModel, _sisConfig);

        _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);

        // Restart the automatic course download timer
        _containerProvider.Resolve<IAutomaticCourseUpdates>().ResetAutomaticDownloadTimer();

      }
      catch (Exception processEx)
      {
        _customLogger.LogException(processEx);
        CourseDownloadSettingsViewModel courseDownloadSettingsViewModel = parameter as CourseDownloadSettingsViewModel;
        if (courseDownloadSettingsViewModel != null)
        {
          courseDownloadSettingsViewModel.Message = _msgConfig.getMessage("CouldNotSaveSuccessfully");
        }
      }
    }

    /// <summary>
    /// Builds strings like "9:30PM" from the hour, minute and AM/PM parts and parses them with the
    /// current culture. An unparsable time gives the format warning. When start is not before end,
    /// the pair is still accepted if start is PM and end is AM, as in an overnight range: 9:30 PM
    /// to 6:00 AM passes, while 10:00 AM to 9:00 AM, or 8:00 PM to 8:00 PM, gives the
    /// start-before-end warning.
    /// </summary>
    private bool Validate(CourseDownloadSettingsViewModel courseDownloadSettingsViewModel, out DateTime startTime, out DateTime endTime, out string errorType)
    {
      errorType = string.Empty;
      bool isInvalidDetails = false;
      bool isStartParsed = DateTime.TryParse(courseDownloadSettingsViewModel.StartHour + ":" + courseDownloadSettingsViewModel.StartMinute + courseDownloadSettingsViewModel.StartCombo, out startTime);
      bool isEndParsed = DateTime.TryParse(courseDownloadSettingsViewModel.EndHour + ":" + courseDownloadSettingsViewModel.EndMinute + courseDownloadSettingsViewModel.EndCombo, out endTime);

      if (!isStartParsed || !isEndParsed)
      {
        errorType = _msgConfig.getMessage("TimeFormatWarning");
        isInvalidDetails = true;
      }
      else if (DateTime.Compare(startTime, endTime) >= 0)
      {
        if (!startTime.ToString("tt", CultureInfo.InvariantCulture).Equals(PM) || !endTime.ToString("tt", CultureInfo.InvariantCulture).Equals(AM))
        {
          errorType = _msgConfig.getMessage("StartTimeBeforeEndTimeWarning");
          isInvalidDetails = true;
        }
      }

      return isInvalidDetails;
    }
  }
}

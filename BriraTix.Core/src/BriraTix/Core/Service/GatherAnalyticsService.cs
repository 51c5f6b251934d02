/*
 * Collects a flat dictionary of machine facts as text: processor and operating system details from
 * WMI, space on the drive holding the entry assembly, and process environment figures.
 * GetAnalytics runs the four collectors in a fixed order on one dictionary. Each collector catches
 * and logs its own exceptions, so a failure ends only that collector, and any keys it added before
 * the failure stay. Dictionary.Add rejects duplicate keys, so if a query yields a second object,
 * its first Add throws and the error is logged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Management;
using System.Reflection;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Service;

public class GatherAnalyticsService : IGatherAnalyticsService
{
  private readonly ICustomLogger _customLogger;

  public GatherAnalyticsService(ICustomLogger customLogger)
  {
    _customLogger = customLogger;
  }

  public Dictionary<string, string> GetAnalytics()
  {
    var analytics = new Dictionary<string, string>();

    GetProcessorInfo(analytics);
    GetOperatingSystemInfo(analytics);
    GetHardDriveInfo(analytics);
    GetMiscMachineInfo(analytics);

    return analytics;
  }

  private void GetProcessorInfo(IDictionary<string, string> analytics)
  {
    try
    {
      // Filtering on DeviceID CPU0 reports one processor only; the doubled space does not affect
      // the WQL query.
      const string query = "SELECT * FROM Win32_Processor  WHERE DeviceID = \"CPU0\"";

      var searcher = new ManagementObjectSearcher(query);

      foreach (var queryObj in searcher.Get())
      {
        // Name, MaxClockSpeed and Manufacturer are read without a null check, so a null value
        // throws into the catch. ProcessorId and Revision get placeholder text instead.
        analytics.Add("processor", queryObj.GetPropertyValue("Name").ToString());
        analytics.Add("max clock speed", queryObj.GetPropertyValue("MaxClockSpeed").ToString());
        analytics.Add("processor ID", queryObj.GetPropertyValue("ProcessorId")?.ToString() ?? "(restricted)");
        analytics.Add("processor revision", queryObj.GetPropertyValue("Revision")?.ToString() ?? "(unknown)");
        analytics.Add("processor manufacturer", queryObj.GetPropertyValue("Manufacturer").ToString());
      }
    }
    catch (Exception error)
    {
      _customLogger.LogException(error);
    }
  }

  private void GetOperatingSystemInfo(IDictionary<string, string> analytics)
  {
    try
    {
      var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
      foreach (var queryObj in searcher.Get())
      {
        {
          var ram = queryObj["TotalVisibleMemorySize"];
          // TotalVisibleMemorySize is in kilobytes. Dividing by 1048576 gives gigabytes, rounded
          // to two places and formatted invariantly, so 8,262,000 becomes "7.88" and never "7,88".
          analytics.Add("system RAM(gb)",
            Math.Round(Convert.ToDouble(ram) / 1048576, 2).ToString(CultureInfo.InvariantCulture));
        }

        analytics.Add("total running processes", queryObj.GetPropertyValue("NumberOfProcesses").ToString());
        analytics.Add("OS country code", queryObj.GetPropertyValue("CountryCode").ToString());
        // LastBootUpTime, LocalDateTime and InstallDate stay in WMI's DMTF datetime text, and
        // ProductType, OSLanguage and OSType stay as raw numbers.
        analytics.Add("last bootup time", queryObj.GetPropertyValue("LastBootUpTime").ToString());
        analytics.Add("OS manufacturer", queryObj.GetPropertyValue("Manufacturer").ToString());
        analytics.Add("OS name", queryObj.GetPropertyValue("Name").ToString());
        analytics.Add("OS locale", queryObj.GetPropertyValue("Locale").ToString());
        analytics.Add("local datetime", queryObj.GetPropertyValue("LocalDateTime").ToString());
        analytics.Add("OS version", queryObj.GetPropertyValue("Version").ToString());
        analytics.Add("OS install date", queryObj.GetPropertyValue("InstallDate").ToString());
        analytics.Add("OS product type", queryObj.GetPropertyValue("ProductType").ToString());
        analytics.Add("OS language", queryObj.GetPropertyValue("OSLanguage").ToString());
        analytics.Add("OS type", queryObj.GetPropertyValue("OSType").ToString());
        analytics.Add("OS architecture", queryObj.GetPropertyValue("OSArchitecture").ToString());
      }
    }
    catch (Exception error)
    {
      _customLogger.LogException(error);
    }
  }

  private void GetHardDriveInfo(IDictionary<string, string> analytics)
  {
    try
    {
      // The root of the entry assembly's path, such as "C:\", is matched against each
      // DriveInfo.Name by exact string equality. If there is no entry assembly, the null reference
      // throws into the catch.
      var currentDir = Path.GetPathRoot(Assembly.GetEntryAssembly().Location);
      analytics.Add("installation drive", currentDir);
      foreach (var drive in DriveInfo.GetDrives())
      {
        // Skipping drives that are not ready avoids the IOException their size properties would
        // throw.
        if (!drive.IsReady || drive.Name != currentDir)
        {
          continue;
        }

        // Integer division truncates bytes to whole megabytes, so 1,610,612,999 bytes gives 1536.
        analytics.Add("available drive space(mb)", (drive.AvailableFreeSpace / 1048576).ToString());
        analytics.Add("total drive space(mb)", (drive.TotalSize / 1048576).ToString());
        analytics.Add("drive type", drive.DriveType.ToString());
        analytics.Add("drive format", drive.DriveFormat);
      }
    }
    catch (Exception error)
    {
      _customLogger.LogException(error);
    }
  }

  private void GetMiscMachineInfo(IDictionary<string, string> analytics)
  {
    try
    {
      analytics.Add("machine name", Environment.MachineName);
      analytics.Add("process memory(mb)", (Environment.WorkingSet / 1048576).ToString());
      analytics.Add("number of processors", Environment.ProcessorCount.ToString());
    }
    catch (Exception error)
    {
      _customLogger.LogException(error);
    }
  }
}

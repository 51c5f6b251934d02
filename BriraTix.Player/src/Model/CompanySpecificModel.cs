/*
 * Opens the content named by the current course. A local file under the client media folder is
 * launched with its associated Windows application, and an absolute http or https address is
 * opened through the shell. The attendance marker needs no file at all. OpenCompanyFile builds the
 * path, checks that it stays inside the media folder and exists, then asks two registry-based
 * lookups whether any application handles the extension before starting it. The lookups only log
 * what they find and return a bool. The result is true when the content was opened or needs no
 * launch, and false after a logged failure, some of which also show a message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using BriraTix.Core.Interface;


namespace BriraTix.Player.Model;

public class CompanySpecificModel
{
    private readonly ICustomLogger _customLogger;
    private readonly IMessages _msgFile;
    /// <summary>
    /// Supplies ClientMediaLocation, the root folder for every local path built here.
    /// </summary>
    private readonly IQuatetroRegistry _quatetroRegistry;
    /// <summary>
    /// Read on every call; CompanyFile, and LaunchFile for zipped content, decide what is opened.
    /// </summary>
    private readonly IPlylist _currentCourse;

    public CompanySpecificModel(ICustomLogger customLogger, IMessages msgFile, IQuatetroRegistry quatetroRegistry, IPlylist currentCourse)
    {
        _msgFile = msgFile;
        _customLogger = customLogger;
        _quatetroRegistry = quatetroRegistry;
        _currentCourse = currentCourse;
    }

    /// <summary>
    /// Opens a Company Specific File. This could be any file (flash, avi, mp3, doc, pdf, etc)
    /// </summary>
    /// <param name="isZip"> </param>
    /// <returns>True if the file was handled or opened</returns>
    public bool OpenCompanyFile(bool isZip)
    {
        var result = true;

        // The marker is matched case-insensitively and returns success before any file lookup, so
        // such courses open nothing.
        if (string.Equals(_currentCourse.CompanyFile, "ATTENDANCECOURSE", StringComparison.InvariantCultureIgnoreCase))
        {
            _customLogger.Log("QUATETRO tracker -- Course was detected as Attendance course", Category.Debug, Priority.Low);
            return result;
        }

        if (!String.IsNullOrEmpty(_currentCourse.CompanyFile))
        {
            // Everything below sits in one try, so an exception from path handling, the registry
            // lookups or the URL launch ends in the outer catch with a message box and false.
            try
            {
                string compLoc;
                string compFolder;

                if (isZip)
                {
                    // For zipped content the file actually opened is LaunchFile inside the
                    // _CREATOR subfolder, and CompanyFile only has to be non-empty to get here;
                    // for example, C:\Media and index.html give C:\Media\_CREATOR\index.html.
                    compFolder = _quatetroRegistry.ClientMediaLocation + @"\_CREATOR\";
                    compLoc = compFolder + _currentCourse.LaunchFile;

                    _customLogger.Log("QUATETRO tracker -- Company File is Zip- " + compLoc, Category.Debug, Priority.Low);
                }
                else
                {
                    // Otherwise the file sits directly in the media folder; for example, C:\Media
                    // plus intro.pdf gives C:\Media\intro.pdf.
                    compFolder = _quatetroRegistry.ClientMediaLocation + @"\";
                    compLoc = compFolder + _currentCourse.CompanyFile;

                    _customLogger.Log("QUATETRO tracker -- Company File is not Zip- " + compLoc, Category.Debug, Priority.Low);
                }

                // IsWithinFolder runs first, so a name with ..\ segments cannot reach a file
                // outside compFolder; a path that fails either test is then tried as a URL rather
                // than reported missing.
                if (IsWithinFolder(compLoc, compFolder) && File.Exists(compLoc))
                {
                    _customLogger.Log("QUATETRO tracker -- Company File exists", Category.Debug, Priority.Low);

                    // A .quatetro file needs no external application; any other file is opened with one.
                    if (Path.GetExtension(compLoc).ToLower() == ".quatetro")
                    {
                        result = true;
                    }
                    else
                    {
                        //Check to see if an application has been associated with the file extension being opened
                        if (FindModernApplication(compLoc) || FindExecutable(compLoc))
                        {
                            // FindExecutable is consulted only when the UserChoice lookup fails,
                            // because || short-circuits. UseShellExecute lets Windows pick the
                            // application associated with the file, and ErrorDialog asks the shell
                            // to show its own dialog if it cannot start it.
                            var startInfo = new ProcessStartInfo
                            {
                                FileName = compLoc,
                                UseShellExecute = true,
                                ErrorDialog = true
                            };

                            try
                            {
                                _customLogger.Log("QUATETRO tracker -- BEFORE Process Start Information. FileName: " + compLoc, Category.Debug, Priority.Low);
                                //Start a process by specifying a set of process start parameters 
                                Process.Start(startInfo);
                                _customLogger.Log("QUATETRO tracker -- BEFORE Process Start Information. FileName: " + compLoc, Category.Debug, Priority.Low);
                            }
                            //We need to catch exceptions so that slideshows don't hang
                            catch (Exception ex)
                            {
                                _customLogger.LogException(ex);
                                _customLogger.Log("QUATETRO tracker -- Final exception. Do not know how to play this file", Category.Debug, Priority.Low);
                                MessageBox.Show(_msgFile.getMessage("ProblemPlayingFileSkippingToNextCourseText"));
                                // MessageBox.Show blocks until the user dismisses it, and only
                                // then is false returned.
                                result = false;
                            }
                        }
                        else
                        {
                            // Reached when neither the UserChoice key nor the shell lookup finds a
                            // handler for the extension.
                            _customLogger.Log("QUATETRO tracker -- Skipping to the Next Course Since a Valid Application Could not be Found. FileName: " + compLoc, Category.Debug, Priority.Low);
                            MessageBox.Show(_msgFile.getMessage("ApplicationNotFoundForFileSkippingToNextCourseText"));
                            result = false;
                        }
                    }
                }
                //the company file is a URL
                else if (Uri.IsWellFormedUriString(_currentCourse.CompanyFile, UriKind.RelativeOrAbsolute)
                         && Uri.TryCreate(_currentCourse.CompanyFile, UriKind.Absolute, out var companyUri)
                         && (companyUri.Scheme == Uri.UriSchemeHttp || companyUri.Scheme == Uri.UriSchemeHttps))
                {
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = _currentCourse.CompanyFile,
                        UseShellExecute = true
                    };

                    Process.Start(startInfo);

                    _customLogger.Log("Company File is URL", Category.Debug, Priority.Low);
                }
                else
                {
                    // compLoc here is the built local path, not the URL text that was just tested.
                    _customLogger.Log("QUATETRO tracker -- Company File was not found and is not a URL. FileName: " + compLoc, Category.Debug, Priority.Low);
                    result = false;
                }

            }
            catch (Exception ex)
            {
                // The dialog shows the exception message followed by the localized skipping text.
                MessageBox.Show(ex.Message + ". " + _msgFile.getMessage("SkippingToNextCourseText"));
                _customLogger.LogException(ex);
                result = false;
            }
        }
        else
        {
            // Unlike the attendance marker, an empty or null CompanyFile returns false, with only
            // a debug log and no message box.
            _customLogger.Log("Company File is empty or null", Category.Debug, Priority.Low);
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Checks whether the given path resolves to a location inside the given folder.
    /// </summary>
    private static bool IsWithinFolder(string path, string folder)
    {
        // GetFullPath resolves . and .. segments in both arguments, so the comparison sees where
        // each path really points.
        var fullFolder = Path.GetFullPath(folder);
        // A trailing separator is forced so that C:\Media does not also match C:\MediaOld\x.pdf by
        // prefix.
        if (!Path.EndsInDirectorySeparator(fullFolder))
        {
            fullFolder += Path.DirectorySeparatorChar;
        }
        // The match ignores case. For example, C:\Media\..\x.pdf resolves to C:\x.pdf and fails
        // against C:\Media\.
        return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Finds the Modern Application in the Windows Registry
    /// Modern Applications are new to Windows 8 and beyond
    /// </summary>
    /// <param name="path">File to find</param>
    /// <returns>Boolean for Modern Application Found</returns>
    private bool FindModernApplication(string path)
    {
        // Each branch fills the message and finally writes it once, so every outcome, including an
        // exception, leaves exactly one debug entry.
        string _logMessage = String.Empty;
        bool _foundModernApp = false;

        try
        {
            //Finds modern app for a file based on the extension.
            var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + Path.GetExtension(path) + @"\UserChoice");
            //If subkey is null..it wasnt found
            if (key != null)
            {
                // Only the presence of the UserChoice subkey counts as a match; ProgId is read
                // just for the log. A .pdf path looks up FileExts\.pdf\UserChoice.
                _logMessage = $"QUATETRO tracker -- {key.GetValue("ProgId")} was listed in the UserChoice registry key for the specified extension. File: {path}";
                _foundModernApp = true;
            }
            else
            {
                _logMessage = "QUATETRO tracker -- Unable to find the registry key UserChoice for the specified extension. File: " + path;
            }
        }
        catch (Exception ex)
        {
            // The exception is swallowed and _foundModernApp stays false, so the caller goes on to
            // FindExecutable.
            _logMessage = $"QUATETRO tracker -- Exception caught during FindModernApplication. File: {path} Exception Message: {ex}";
        }
        finally
        {
            _customLogger.Log(_logMessage, Category.Debug, Priority.Low);
        }

        return _foundModernApp;
    }

    /// <summary>
    /// Finds the application in the Windows Registry
    /// </summary>
    /// <param name="path">File to find</param>
    /// <returns>Boolean for application found</returns>
    private bool FindExecutable(string path)
    {
        // Receives the associated executable path from the native call.
        StringBuilder executable = new StringBuilder(1024);
        string _logMessage = String.Empty;
        // Starts at 0, so an exception before the native call returns counts as not found.
        int result = 0;

        try
        {
            //Find the application or exe that is associated with the specified file
            result = FindExecutable(path, String.Empty, executable);

            // The unqualified call above binds to the three-argument extern overload, not to this
            // method, because the argument counts differ.
            switch (result)
            {
                case 2:
                    _logMessage = "QUATETRO tracker -- The specified file was not found. File: " + path;
                    break;
                case 3:
                    _logMessage = "QUATETRO tracker -- RThe specified path is invalid. File: " + path;
                    break;
                case 5:
                    _logMessage = "QUATETRO tracker -- The specified file cannot be accessed. File: " + path;
                    break;
                case 8:
                    _logMessage = "QUATETRO tracker -- The system is out of memory or resources. File: " + path;
                    break;
                case 31:
                    _logMessage = "QUATETRO tracker -- There is no association for the specified file type with an executable file. File: " + path;
                    break;
                default:
                    // Listed codes and other values below 32 are failures; 32 and above are
                    // success and carry the executable path.
                    if (result >= 32)
                    {
                        _logMessage = $"QUATETRO tracker --  Results returned from FindExecutable. Result: {result} File: {path} Executable: {executable}";
                    }
                    else
                    {
                        _logMessage = $"QUATETRO tracker --  Unkown result value returned from FindExecutable. Result: {result} File: {path}";
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            _logMessage = "QUATETRO tracker -- Exception caught during FindExecutable. Exception Message: " + ex.Message;
        }
        finally
        {
            _customLogger.Log(_logMessage, Category.Debug, Priority.Low);
        }

        // Uses the same threshold as the switch: any value of 32 or more counts as found.
        return result >= 32;
    }

    /// <summary>
    /// See MSDN - System - FindExecutable
    /// result > 32 for success. Any other number is a specific error code.
    /// </summary>
    [DllImport("shell32.dll", EntryPoint = "FindExecutable")]
    private static extern Int32 FindExecutable(string lpFile, string lpDirectory, StringBuilder lpResult);
}

/*
 * Installs course content archives into an installation directory, driven by four command-line
 * arguments and run on a background task once the window loads. Each archive's embedded config is
 * read to decide whether to skip it; it is skipped when it lacks a code, locale or version, is
 * already installed at that version, or matches none of the enabled libraries or locales in a JSON
 * player-build file. FilterCourse stores the course and locale codes in shared fields, and
 * GetInstalledVersion and the extraction step read them. UI updates are marshalled through the
 * Dispatcher, and the window closes when the task ends, whatever the outcome.
 */
using Alchemy.InstallShield.Helper;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;

namespace Alchemy.InstallShield.ContentInstaller;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    #region Constructor

    public MainWindow()
    {
        InitializeComponent();
    }

    #endregion Constructor

    #region Member Variables

    private string _contentInstallationDirectory;
    private string _contentSourceDirectory;
    private string _playerBuildFile;
    private bool _showWindow;
    private string _currentCourseCode;
    private string _currentLocaleCode;

    /// <summary>
    /// The same password is used both to read each archive's config and to extract the archive.
    /// </summary>
    private const string UnzipPassword = "UNZIP_PASSWORD_PLACEHOLDER";

    #endregion Member Variables

    #region Form Events

    /// <summary>
    /// If parsing fails the window closes before any work starts; otherwise it is hidden unless the
    /// fourth argument asks to show it.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        //Parse command line params
        if (!ParseCommandLine())
        {
            Close();
            return;
        }

        if (!_showWindow)
        {
            Hide();
        }

        //Launch Content Installer
        Task.Run(LaunchContentInstaller)
            .ContinueWith(t =>
            {
                // Flatten merges nested aggregate exceptions into one loggable list, and it runs
                // only if the task faulted.
                var exceptions = t.Exception?.Flatten();
                if (exceptions != null)
                {
                    EventLogging.LogException(exceptions.ToString());
                }
                // The continuation runs off the UI thread, so Close must be invoked through the
                // Dispatcher.
                Dispatcher.Invoke(Close);
            });
    }

    #endregion Form Events

    #region Private Functions

    private bool ParseCommandLine()
    {
        var args = Environment.GetCommandLineArgs();
        // Element 0 is the executable path, so four real arguments need a length of at least 5.
        if (args.Length < 5)
        {
            EventLogging.Log("Not enough command line parameters.");
            return false;
        }

        _contentSourceDirectory = args[1];
        _contentInstallationDirectory = args[2];
        _playerBuildFile = args[3];
        // The comparison ignores case, so "TRUE" or "True" shows the window and any other value
        // hides it.
        _showWindow = args[4].ToLower() == "true";

        return true;
    }

    private void LaunchContentInstaller()
    {
        try
        {
            Dispatcher.Invoke(() =>
            {
                ContentInstallerStatusLabel.Content = "Setting permissions on Courseware directory...";
                ContentInstallerCourseLabel.Content = "";
                ContentInstallerStatusProgressBar.IsIndeterminate = true;
            });

            //Ensure target directory exists, then ensure proper permissions
            if (!Directory.Exists(_contentInstallationDirectory))
            {
                Directory.CreateDirectory(_contentInstallationDirectory);
            }
            // Access is granted even if the later checks return early.
            FileUtils.GrantAccessToDirectory(_contentInstallationDirectory);

            Dispatcher.Invoke(() =>
            {
                ContentInstallerStatusLabel.Content = "Searching for new content...";
                ContentInstallerStatusProgressBar.IsIndeterminate = false;
            });

            if (!File.Exists(_playerBuildFile) || !Directory.Exists(_contentSourceDirectory))
            {
                // With no build file or source directory, nothing is installed, and the window
                // still closes through the continuation.
                return;
            }

            //Read player build
            var playerBuildFile = File.ReadAllText(_playerBuildFile);
            var playerBuild = JsonConvert.DeserializeObject<PlayerBuildModel>(playerBuildFile);
            var zipFiles = Directory.GetFiles(_contentSourceDirectory, "U*.zip");

            Dispatcher.Invoke(() =>
            {
                // Maximum equals the count of every matching archive, including skipped ones,
                // because Value is incremented for each file.
                ContentInstallerStatusProgressBar.Maximum = zipFiles.Count();      
                EventLogging.Log($"Processing {zipFiles.Count()} files");
                ContentInstallerStatusLabel.Content = "Installing...";     
            });

            //Loop through each zip file and extract it
            foreach (var zipfile in zipFiles)
            {
                // FilterCourse returns true to mean skip. It must run before the install step
                // because it sets the course and locale fields used there.
                var keepCourse = !FilterCourse(zipfile, playerBuild.Builds, playerBuild.Locales);
                if (keepCourse)
                {
                    Dispatcher.Invoke(() =>
                    {
                        // The progress bar value is still the count already processed, so for the
                        // first of three files this logs "1 of 3".
                        EventLogging.Log($"Installing {zipfile}{Environment.NewLine}{ContentInstallerStatusProgressBar.Value + 1} of {zipFiles.Count()}");
                        ContentInstallerCourseLabel.Content = $"{_currentCourseCode} ({_currentLocaleCode})...";
                    });

                    CompressionUtils.ExtractAlchemyCourse(
                            zipfile,
                            UnzipPassword,
                            _contentInstallationDirectory,
                            _currentCourseCode,
                            _currentLocaleCode
                            );
                }
                else
                {
                    EventLogging.LogWarning($"Skipping {zipfile}");
                }

                Dispatcher.Invoke(() => ContentInstallerStatusProgressBar.Value++);
            }
        }
        catch (Exception ex)
        {
            EventLogging.LogException(ex.ToString());
        }
    }

    /// <summary>
    /// Returns true, meaning skip, on missing data, an already installed matching version, no
    /// enabled library, no enabled locale, or any exception.
    /// </summary>
    private bool FilterCourse(string zipfile, List<string> courseMenuList, List<string> localesList)
    {
        try
        {
            var configXML = CompressionUtils.GetConfigXML(zipfile, UnzipPassword);

            var courseCodeNode = configXML.GetElementsByTagName("code")[0];
            if (courseCodeNode == null)
            {
                return true;
            }
            // These fields are read later by GetInstalledVersion and by the install step in
            // LaunchContentInstaller.
            _currentCourseCode = courseCodeNode.InnerText;

            var localeNode = configXML.GetElementsByTagName("locale")[0];
            if (localeNode == null)
            {
                return true;
            }
            _currentLocaleCode = localeNode.InnerText;

            var versionNode = configXML.GetElementsByTagName("version")[0];
            var versionInZip = versionNode?.InnerText;
            if (string.IsNullOrWhiteSpace(versionInZip))
            {
                return true;
            }

            var versionInstalled = GetInstalledVersion();
            // An empty installed version means nothing is installed, so the version comparison is
            // bypassed and the course is considered for install.
            if (!string.IsNullOrWhiteSpace(versionInstalled) && VersionMatchCheck(versionInZip, versionInstalled))
            {
                return true;
            }

            //Capture list of course menus that we have enabled
            var courseMenuListFilter = configXML.GetElementsByTagName("library").Cast<XmlNode>()
                    .All(libraryNode => !courseMenuList.Any(courseMenu =>
                    string.Equals(courseMenu, libraryNode.InnerText, System.StringComparison.InvariantCultureIgnoreCase)));

            //Capture list of locales that we have enabled
            var localesFilter = configXML.GetElementsByTagName("locale").Cast<XmlNode>()
                    .All(localeNode => !localesList.Any(locale =>
                    string.Equals(locale, localeNode.InnerText, System.StringComparison.InvariantCultureIgnoreCase)));

            // Skips the archive if either the library check or the locale check found no enabled
            // match.
            return courseMenuListFilter | localesFilter;
        }
        catch (Exception ex)
        {
            EventLogging.LogException(ex.ToString());
            return true;
        }
    }

    private string GetInstalledVersion()
    {
        //Source install config doesn't exist, nothing installed
        string sourceInstallConfigXML = Path.Combine(Path.Combine(Path.Combine(_contentInstallationDirectory, _currentCourseCode), $"xml_{_currentLocaleCode}"), "config.xml");
        if (!File.Exists(sourceInstallConfigXML))
        {
            return string.Empty;
        }
 
        //Read installed content config
        XmlDocument installedDoc = new XmlDocument();
        installedDoc.Load(sourceInstallConfigXML);
        var versionNode = installedDoc.GetElementsByTagName("version")[0];
        return versionNode?.InnerText ?? string.Empty;
    }

    /// <summary>
    /// System.Version treats missing parts as lower, so "1.2" against "1.2.0" is not a match and
    /// the course is reinstalled. A non-numeric version throws, and FilterCourse catches it and
    /// skips the archive.
    /// </summary>
    private static bool VersionMatchCheck(string versionInZip, string versionInstalled)
    {
        //Compare version numbers between the zip and the installed version
        System.Version zipVersion = new System.Version(versionInZip);
        System.Version installedVersion = new System.Version(versionInstalled);
        return zipVersion.CompareTo(installedVersion) == 0;
    }

    #endregion Private Functions
}

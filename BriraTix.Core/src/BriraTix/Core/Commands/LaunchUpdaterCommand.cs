/*
 * Starts the external updater executable from a fixed path with the configured locale and an
 * optional reboot flag, then calls OnFinish, which by default ends this application. If the
 * executable is missing, Execute returns before launching anything or calling OnFinish. The locale
 * is read once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Input;
using BriraTix.Core.Interface;
using WinForms = System.Windows.Forms;

namespace BriraTix.Core.Commands;


public class LaunchUpdaterCommand : ILaunchUpdaterCommand, ICommand
{
    #region Constants

    public const string UPDATER_PATH = @"C:\ProgramData\Alchemy Systems\Quatetro\_Updates\Blackbox\BriraTix.Update.Blackbox.exe";
    private const string LOCALE_KEY = "//startup/locale";
    private const string REBOOT_ARGUMENT = "-r";
    private const string LOCALE_ARGUMENT = "-l";

    #endregion Constants

    #region Fields

    private readonly string _locale;

    #endregion Fields

    #region Events

    public event EventHandler CanExecuteChanged;

    #endregion Events

    #region Properties

    public Action OnFinish { get; set; }

    #endregion Properties

    #region Constructors

    public LaunchUpdaterCommand(IQuatetroConfig sisConfig)
    {
        var locale = sisConfig.getConfigValue(LOCALE_KEY);

        // Normalizes the configured value to CultureInfo's canonical name, e.g. "en-us" becomes
        // "en-US".
        _locale = new CultureInfo(locale).Name;
        OnFinish = ExitApp;
    }

    #endregion Constructors

    #region Command handlers

    public bool CanExecute(object parameter) => true;

    /// <summary>
    /// Exits the application. This is the default 'OnFinish' action,
    /// which can be replaced by assigning another function to 'OnFinish'.
    /// </summary>
    public void ExitApp()
    {
        // Experimenting with olde style WinForm code to Exit Application when winform message loop is running
        if (WinForms.Application.MessageLoop)
        {
            // Inside a WinForms message loop this closes the loop instead of ending the process at
            // once.
            WinForms.Application.Exit();
        }
        else
        {
            Environment.Exit(0);
        }
    }

    public void Execute(object parameter)
    {
        if (!File.Exists(UPDATER_PATH))
        {
            return;
        }

        // Any parameter that is not a bool, including null, yields null, so no reboot flag is
        // added.
        bool? shouldReboot = parameter as bool?;
        var arguments = new List<string>()
        {
            LOCALE_ARGUMENT, _locale
        };

        if (shouldReboot == true)
        {
           arguments.Add(REBOOT_ARGUMENT);
        }

        // The arguments are joined with spaces, e.g. "-l en-US -r", and the updater is not
        // awaited.
        Process.Start(new ProcessStartInfo
        {
            FileName = UPDATER_PATH,
            Arguments = string.Join(" ", arguments)
        });
        // Runs right after launch; assigning another OnFinish changes what follows, such as not
        // exiting.
        OnFinish();
        
    }

    #endregion Command handlers

}

/*
 * Command that opens the online help category in the default browser, choosing a Spanish, French
 * or English page from the configured startup locale. The logger and config are resolved once at
 * construction. Execute ignores its argument, and any exception during lookup or launch is logged
 * rather than thrown.
 */
using System;
using System.Diagnostics;
using BriraTix.Core.Interface;
using Prism.Commands;
using Prism.Ioc;

namespace BriraTix.Help.Commands
{
    public class ViewHelpCommand : IViewHelpCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IContainerProvider _containerProvider;
        private readonly IQuatetroConfig _sisConfig;
        public ViewHelpCommand(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
        }

        public bool CanExecute(object user)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object user)
        {
            OpenOnlineHelpFile();
        }

        private void OpenOnlineHelpFile()
        {
            try
            {
                // Lower-cased so the substring checks below match whatever the configured casing;
                // a null or empty locale skips the block and opens nothing.
                string locale = _sisConfig.getConfigValue("//startup//locale")?.ToLower();
                if (!string.IsNullOrEmpty(locale))
                {
                    string helpLink;
                    // Substring tests run with Spanish first, so "es-MX" becomes "es-mx" and picks
                    // Spanish. Any locale containing neither "es" nor "fr", such as "en-US", falls
                    // through to English.
                    if (locale.Contains("es"))
                    {
                        helpLink = "https://help.vendor.example/hc/es-mx/categories/360002816012-Player";
                    }
                    else if (locale.Contains("fr"))
                    {
                        helpLink = "https://help.vendor.example/hc/fr-ca/categories/360002816012-Player";
                    }
                    else//English
                    {
                        helpLink = "https://help.vendor.example/hc/en-us/categories/360002816012-Player";
                    }
                    ProcessStartInfo startInfo = new()
                    {
                        FileName = helpLink,
                        UseShellExecute = true // Set to true to open the URL in the default browser
                    };

                    // Start the default browser with the specified URL
                    Process.Start(startInfo);
                }
            }
            catch (Exception ex)
            {
                // Logged here so a bad config read or failed browser launch does not escape the
                // command.
                _customLogger.LogException(ex);
            }
        }

        
    }
}

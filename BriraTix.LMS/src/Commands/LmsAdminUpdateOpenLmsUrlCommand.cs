/*
 * Builds the LMS manager web address from the configured download URL and protocol and opens it
 * with the system's default handler. Execute reads three config values and passes them to
 * GetManagerUrl. It launches the result only if it parses as an absolute http or https URI, and
 * logs any exception.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.LMS.Commands
{
    public class LmsAdminUpdateOpenLmsUrlCommand : ILmsAdminUpdateOpenLmsUrlCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroConfig _quatetroConfig;

        private const string DefaultManagerUrl = "www.lmsportal.example/quatetro/";
        private const string RegexDefaultUrlParse = ".+?(?=quatetro/)";
        private const string RegexManagerUrlParse = ".+?(?=plugins)";

        public LmsAdminUpdateOpenLmsUrlCommand(ICustomLogger customLogger, IQuatetroConfig quatetroConfig)
        {
            _customLogger = customLogger;
            _quatetroConfig = quatetroConfig;
        }


        public bool CanExecute(object param)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object vm)
        {
            try
            {
                var managerUrl = _quatetroConfig.getConfigValue("//webservices//lms_url");
                var downloadUrl = _quatetroConfig.getConfigValue("//webservices//url");
                var protocol = _quatetroConfig.getConfigValue("//webservices//protocol");

                var launchUrl = GetManagerUrl(managerUrl, downloadUrl, protocol);

                // A string that does not parse, or that uses any other scheme, ends the command
                // silently without starting a process.
                if (!Uri.TryCreate(launchUrl, UriKind.Absolute, out var launchUri) ||
                    (launchUri.Scheme != Uri.UriSchemeHttp && launchUri.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }

                // UseShellExecute lets the operating system open the URL with its registered
                // handler rather than treating it as an executable path.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = launchUrl,
                    UseShellExecute = true
                };
                Process.Start(startInfo);

            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        public string GetManagerUrl(string currentManagerUrl, string currentDownloadUrl, string currentProtocol)
        {
            var strippedUrl = currentDownloadUrl.StartsWith(DefaultManagerUrl) ? new Regex(RegexDefaultUrlParse).Match(currentDownloadUrl).Value : new Regex(RegexManagerUrlParse).Match(currentDownloadUrl).Value;
            return currentProtocol + "://" + strippedUrl;
        }
    }
}

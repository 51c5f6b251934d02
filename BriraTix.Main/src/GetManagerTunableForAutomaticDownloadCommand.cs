/*
 * Reads the REST base URL from configuration, creates the REST client with it, and fetches the
 * PLAYER_AUTOMATIC_COURSE_UPDATE tunable on a worker thread. The tunable is copied into the
 * automatic_course_downloads setting. A value of "disable" also switches the manager token feature
 * off through FeatureService. Any other value, an empty reply, or a failed fetch leaves the
 * setting as it was. Errors from each step are logged and never rethrown.
 */
using BriraTix.Core.Interface;
using BriraTix.Core.Service;
using Prism.Ioc;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BriraTix.Main
{
    public class GetManagerTunableForAutomaticDownloadCommand : IGetManagerTunableForAutomaticDownload, ICommand
    {
        private readonly IRestService? _restService;
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly IContainerProvider _containerProvider;
        public event EventHandler? CanExecuteChanged;
        public GetManagerTunableForAutomaticDownloadCommand(IContainerProvider containerProvider, IQuatetroConfig quatetroConfig, IRestService restService, ICustomLogger customLogger)
        {
            _containerProvider = containerProvider;
            _restService = restService;
            _customLogger = customLogger;
            _quatetroConfig = quatetroConfig;
        }

        public bool CanExecute(object? parameter)
        {
            return true;
        }

        /// <summary>
        /// This is async void, so an exception after the await could not be caught by the caller;
        /// the try/catch covers the whole body for that reason.
        /// </summary>
        public async void Execute(object? parameter)
        {
            try
            {
                string? uri = _quatetroConfig.getConfigValue("//webservices//rest_url");
                // When CreateClient returns false, nothing is fetched and the configuration stays
                // unchanged.
                if (_restService.CreateClient(uri))
                {
                    var tunableValue = await GetTunableAsync("PLAYER_AUTOMATIC_COURSE_UPDATE");
                    if (!String.IsNullOrEmpty(tunableValue))
                    {
                        // Lowercasing is used only to match the value. The value stored is the
                        // server's original text, so "Never" is written as "Never".
                        switch (tunableValue.ToLower())
                        {
                            case "never":
                                _quatetroConfig.UpdateConfigValue("//settings//automatic_course_downloads", tunableValue);
                                break;
                            case "anytime":
                                _quatetroConfig.UpdateConfigValue("//settings//automatic_course_downloads", tunableValue);
                                break;
                            // A literal "null" string is ignored, in the same way as unknown
                            // values.
                            case "null":
                                break;
                            case "disable":
                                _quatetroConfig.UpdateConfigValue("//settings//automatic_course_downloads", tunableValue);
                                FeatureService.ToggleManagerTokenForAutomaticDownload(false);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Task.Run keeps the synchronous GetTunable call off the calling thread. On failure the
        /// exception is logged and null is returned, which Execute treats the same as an empty
        /// value.
        /// </summary>
        private async Task<String?> GetTunableAsync(string tunableName)
        {
            try
            {
                return await Task.Run(() => _restService.GetTunable(tunableName));
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                return null;
            }
        }
    }
}

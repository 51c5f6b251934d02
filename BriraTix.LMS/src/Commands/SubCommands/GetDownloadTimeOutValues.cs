using System.Collections.Generic;
using System.Linq;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.LMS.Commands.SubCommands
{
    /// <summary>
    /// The download time-outs the LMS screen offers, in seconds, and the one configured.
    /// </summary>
    public static class GetDownloadTimeOutValues
    {
        private static readonly int[] Seconds = { 30, 60, 120, 180, 300, 600 };

        public static List<ILMSDownloadTimeOutIntegers> GetLMSDownloadTimeOutValues()
        {
            return Seconds.Select(s => (ILMSDownloadTimeOutIntegers)new LMSDownloadTimeOutIntegers
            {
                DownloadTimeOutValue = s.ToString(),
                DownloadTimeOutText = s.ToString()
            }).ToList();
        }

        /// <summary>
        /// The configured download time-out (database_sync_timeout, the one the download calls
        /// use).
        /// </summary>
        public static string GetLmsDownloadTimeOut()
        {
            return ContainerLocator.Container.Resolve<IQuatetroConfig>().getConfigValue("//webservices//database_sync_timeout");
        }
    }
}

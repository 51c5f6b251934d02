using BriraTix.Core.Interface;
using System;
using System.IO;
using System.IO.Compression;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Class for launching the blackbox update process.
    /// Contains all the information related to the blackbox software updates.
    /// Like its file names and how to unpack it.
    /// </summary>
    public class BlackboxUpdateWorker : UpdateWorker, IBlackboxUpdateWorker
    {
        const string ZIP_FILENAME = "Blackbox.zip";
        const string MD5_FILENAME = "Blackbox.zip.md5";

        protected override string[] FileList => new string[] { ZIP_FILENAME, MD5_FILENAME, "Version.txt" };
        protected override string UrlPath => "Blackbox";

        public BlackboxUpdateWorker(ICustomLogger customLogger,
                                    IDownloadService downloadSvc,
                                    IBlackboxVersionService versionSvc)
            : base(customLogger, downloadSvc, versionSvc) { }

        // checks if the Blackbox.zip file is valid
        protected override bool IsValid()
        {
            var filename = GetFilePath(ZIP_FILENAME);
            var md5 = GetFilePath(MD5_FILENAME);
            return _downloadSvc.IsValid(filename, md5);
        }


        public bool Unpack()
        {
            var filename = GetFilePath(ZIP_FILENAME);
            var targetPath = Path.GetDirectoryName(Commands.LaunchUpdaterCommand.UPDATER_PATH);

            try
            {
                ExtractZipToTarget(filename, targetPath);
                return true;
            }
            catch (Exception e)
            {
                _customLogger.LogException(e);
                return false;
            }
        }

        public static void ExtractZipToTarget(string zipFilePath, string targetPath)
        {
                // extracts the blackbox.zip file into the blackbox folder
                ZipFile.ExtractToDirectory(zipFilePath, targetPath, true);
        }
    }
}

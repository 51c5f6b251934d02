using BriraTix.Core.Interface;
using System;
using System.IO;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// The update worker for the player itself: it fetches the release notes (WhatsNew.xml, checked
    /// against its md5 file) and the version of a later player into the pending Player folder, where
    /// the main view reads what is new. The installer itself is fetched by the updater service.
    /// </summary>
    public class PlayerUpdateWorker : UpdateWorker, IPlayerUpdateWorker
    {
        const string WHATSNEW_FILENAME = "WhatsNew.xml";
        const string MD5_FILENAME = "WhatsNew.xml.md5";

        /// <summary>
        /// The release notes of the pending player update, where the updater service also puts them.
        /// </summary>
        public static readonly string WhatsNewPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Alchemy Systems", "Quatetro", "_Updates", "Pending", "Player", WHATSNEW_FILENAME);

        protected override string[] FileList => new string[] { WHATSNEW_FILENAME, MD5_FILENAME, "Version.txt" };
        protected override string UrlPath => "Player";

        public PlayerUpdateWorker(ICustomLogger customLogger,
                                  IDownloadService downloadSvc,
                                  IPlayerVersionService versionSvc)
            : base(customLogger, downloadSvc, versionSvc) { }

        protected override bool IsValid()
        {
            return _downloadSvc.IsValid(GetFilePath(WHATSNEW_FILENAME), GetFilePath(MD5_FILENAME));
        }
    }
}

/*
 * One downloadable package: name, version, priority and sequence, source URL and destination, an
 * install command with options, active dates and download state. Sizes and dates are held as
 * strings, so callers parse them before use; sizeOfRemoteFile is a long and the progress values
 * are doubles.
 */
namespace BriraTix.Core.Interface
{
    public interface IPackage
    {
        string Name { get; set; }
        int Priority { get; set; }
        int Sequence { get; set; }
        string Version { get; set; }
        string status { get; set; }
        string registry_key { get; set; }
        string download_url { get; set; }
        string destination { get; set; }
        string sizeInMb { get; set; }
        string active_date { get; set; }
        string inactive_date { get; set; }
        string installation_priority { get; set; }
        string[] target_versions { get; set; }
        string command { get; set; }
        string[] command_Options { get; set; }

        long sizeOfRemoteFile { get; set; }
        string lastModifiedDateOfRemoteFile { get; set; }
        bool _FileDownloaded { get; set; }
        bool FileSelectedToDownload { get; set; }

        bool FileDownloaded { get; set; }
        double _FileDownloadProgress { get; set; }
        double FileDownloadProgress { get; set; }

        //properties for downloaded file
        string DownloadedFileLastModifiedDate { get; set; }
    }
}

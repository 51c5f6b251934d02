using System.IO;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The training record files waiting for upload.
    /// </summary>
    public interface ITRModel
    {
        string TrWriteLocation { get; set; }
        string TrArchiveLocation { get; set; }
        FileInfo[] GetTrainingRecords();
        System.Xml.Linq.XDocument LoadTr(FileInfo file);
        void MoveTrainingRecordToArchive(FileInfo file);
    }
}

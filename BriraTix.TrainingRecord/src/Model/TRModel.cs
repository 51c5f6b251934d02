/*
 * Lists, loads and archives training-record XML files between two folders that must be set before
 * use; file errors are logged rather than thrown, so a failed listing returns an empty array.
 */
using System;
using BriraTix.Core.Interface;
using System.IO;
using System.Xml.Linq;

namespace BriraTix.TrainingRecord.Model;

public class TRModel : ITRModel {
    private readonly ICustomLogger _customLogger;
    private readonly IXmlLinq _xmlLinq;


    public TRModel(ICustomLogger customLogger, IXmlLinq xmlLinq) {
        _customLogger = customLogger;
        _xmlLinq = xmlLinq;
    }


    public string TrWriteLocation { get; set; }
    public string TrArchiveLocation { get; set; }

    public XDocument LoadTr(FileInfo file) {
        // Only the file name is used, so the read always comes from the write folder.
        return _xmlLinq.LoadXml(Path.Combine(TrWriteLocation, file.Name));
    }

    public FileInfo[] GetTrainingRecords() {
        var fileInfos = new FileInfo[0];
        try {
            var di = new DirectoryInfo(TrWriteLocation);
            fileInfos = di.GetFiles("*.xml", SearchOption.TopDirectoryOnly);
        }
        catch (Exception e) {
            _customLogger.LogException(e);
        }

        return fileInfos;
    }


    public void MoveTrainingRecordToArchive(FileInfo file) {
        try {
            // Copying with overwrite and then deleting acts as a move; a.xml is archived as
            // ARasa.xml, and if the copy fails the source stays.
            File.Copy(file.FullName, Path.Combine(TrArchiveLocation, "ARas" + file.Name), true);
            File.Delete(file.FullName);
        }
        catch (Exception e) {
            _customLogger.LogException(e);
        }
    }
}

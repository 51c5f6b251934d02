using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using BriraTix.Zip.Model;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace BriraTix.Zip;

/// <summary>
/// Provides functionality to compress support files for Alchemy Systems, including registry and configuration
/// files, into a password-protected ZIP archive.
/// </summary>
/// <remarks>CompressSupportFiles is designed for use in environments where sensitive support files must be
/// archived for transfer or backup. The class integrates with registry values to determine file locations and
/// applies password protection to the resulting ZIP file using specific naming conventions for
/// entries. After compression, the output directory is opened in Windows Explorer for user convenience. Thread safety
/// is not guaranteed; instantiate a separate instance for each archive operation if required in multi-threaded
/// scenarios.</remarks>
public class CompressSupportFiles : ICompressSupportFiles
{
    private const string LocalRoot = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alchemy Systems\QUATETRO\";
    private const string LOGS = "LOGS";   
    private const string QUATETRO_INCOMPLETE = "QUATETRO_INCOMPLETE";
    private const string QUATETRO_DATA = "QUATETRO_DATA";
    private const string QUATETRO_ARCHIVE = "QUATETRO_ARCHIVE";
    private const string COURSEPLAYER = "COURSEPLAYER";
    private const string UpdaterLogs = "UpdaterLogs";
    private const string AlchemySupportFiles = "AlchemySupportFiles.zip";
    private const string DBF = "quatetro.dbf";
    private const string SPECIFIC = "quatetro_specific.xml";
    private const string RFCODES = "RF_CODES.txt";
    private readonly IStudentRepository _studentRepository;
    private readonly IXmlLinq _xmlLinq;
    private readonly ICustomLogger _customLogger;

    public CompressSupportFiles(IXmlLinq xmlLinq, IStudentRepository studentRepository, ICustomLogger customLogger)
    {
        _xmlLinq = xmlLinq;
        _studentRepository = studentRepository;
        _customLogger = customLogger;
    }
        
    public void StartCompressSupportFiles()
    {
        // The ProgramData path is only the fallback passed to Registry.GetValue; a DataPath value
        // under LocalRoot overrides it. If the QUATETRO key itself is missing, GetValue returns null
        // and the fallback is used.
        var appDataRoot = $@"{Environment.GetEnvironmentVariable("ProgramData")}\Alchemy Systems\Quatetro\DATA";
        var dirLocation = Registry.GetValue(LocalRoot, "DataPath", appDataRoot)?.ToString() ?? appDataRoot;
        
        // The old archive is removed first, so ZipFile.Create starts a new file instead of meeting
        // a leftover one from an earlier run.
        if (File.Exists(Path.Combine(dirLocation, AlchemySupportFiles)))
        {
            File.Delete(Path.Combine(dirLocation, AlchemySupportFiles));
        }


        // The archive is written into dirLocation, so Explorer opens on the folder that holds
        // AlchemySupportFiles.zip.
        ProcessCompression(dirLocation);

        if (Directory.Exists(dirLocation))
        {
            Process.Start(new ProcessStartInfo() { FileName = "explorer.exe", Arguments = dirLocation });
        }
    }

    /// <summary>
    /// Every entry is read from a temporary copy of dirLocation, so files that the running player
    /// holds open are read from copies. Only the finished zip is written into dirLocation itself.
    /// </summary>
    public void ProcessCompression(string dirLocation)
    {
        //Create temporary copy of the data directory before creating Zip
        var tempPath = DirectoryCopyHelper.CopyDirectoryToTemp(dirLocation,  _customLogger);

        // This must run before the zip is built, because the UpdaterLogs folder only exists in the
        // temp copy after this step.
        CopyUpdaterLogsToLocation(dirLocation, tempPath);

        using var zipFile = ZipFile.Create(Path.Combine(dirLocation, AlchemySupportFiles));
        
        zipFile.BeginUpdate();
        // The password is set inside the first update batch, before any Add, so that the entries
        // in this batch are stored with it.
        zipFile.Password = "<support-zip-password>";

        var specificXml = Path.Combine(tempPath, SPECIFIC);
        if (File.Exists(specificXml))
        {
            zipFile.Add(specificXml, SPECIFIC);
        }

        var rfcodeTxt = Path.Combine(tempPath, RFCODES);
        if (File.Exists(rfcodeTxt))
        {
            zipFile.Add(rfcodeTxt, RFCODES);
        }

        // Add folders from temp path instead of original dirLocation
        AddSubdirectoryToZip(zipFile, tempPath, LOGS);
        AddSubdirectoryToZip(zipFile, tempPath, UpdaterLogs);
        AddSubdirectoryToZip(zipFile, tempPath, COURSEPLAYER);

        // Each file in these folders is loaded as XML and written out again. A file that does not
        // parse makes LoadXml fail, and that ends the whole compression.
        string[] subdirectorys = [QUATETRO_INCOMPLETE, QUATETRO_ARCHIVE, QUATETRO_DATA];
        var customLogFiles = new List<string>();

        foreach (var subdirectory in subdirectorys)
        {
            if (Directory.Exists(Path.Combine(tempPath, subdirectory)))
            {
                //QUATETRO_ARCHIVE will not contains .xml, it containes .xzl files instead - but key does not change - hardcode to make work
                var xmlFilePaths = Directory.GetFiles(Path.Combine(tempPath, subdirectory));

                foreach (var xmlFilePath in xmlFilePaths)
                {
                    var document = _xmlLinq.LoadXml(xmlFilePath);
                    // The millisecond timestamp prefix keeps the rewritten copy from overwriting
                    // the source file next to it. Inside the zip, the entry still uses the
                    // original file name.
                    var filename = DateTime.Now.ToString("yyyyMMddHHmmssfff") + Path.GetFileName(xmlFilePath);
                    var newFilePath = Path.Combine(Path.GetDirectoryName(xmlFilePath), filename);
                    File.WriteAllText(newFilePath, document.ToString());

                    if (File.Exists(newFilePath))
                    {
                        zipFile.Add(newFilePath, Path.Combine(subdirectory, Path.GetFileName(xmlFilePath)));
                        // The copies are recorded here so that the finally block can delete them
                        // once the zip has been closed.
                        customLogFiles.Add(newFilePath);
                    }
                }
            }
        }
        // The first batch is committed before the student records are touched, so a failure in the
        // DBF step leaves these entries already written.
        zipFile.CommitUpdate();

        var students = _studentRepository.GetStudents();

        try
        {
            zipFile.BeginUpdate();
            // Records are written with false so the DBF can be added for support. The finally
            // block always writes them again with true, whether or not the add succeeded.
            _studentRepository.WriteEncryptedRecords(false, students);
            // The DBF just rewritten is copied into tempPath again, so the zip holds the records
            // written with false.
            File.Copy(Path.Combine(dirLocation, DBF), Path.Combine(tempPath, DBF), true);
            zipFile.Add(Path.Combine(tempPath, DBF), DBF);
            zipFile.CommitUpdate();

        }
        catch (ThreadAbortException) { throw; }
        finally
        {
            _studentRepository.WriteEncryptedRecords(true, students);

            // The zip is closed before the temp files are deleted, because CommitUpdate reads
            // entry sources from disk.
            zipFile.Close();

            // Delete custom log files containing .xml instead of .xzl
            foreach (var file in customLogFiles)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        // Clean up the temporary directory after all operations are complete
        DirectoryCopyHelper.CleanupDirectory(tempPath);
    }

    /// <summary>
    /// Adds the files directly inside a specified subdirectory within the root directory to a ZIP archive, preserving
    /// the subdirectory name.
    /// </summary>
    /// <remarks>If the specified subdirectory does not exist within the root directory, the method returns
    /// without making any changes to the ZIP archive. Only files at the top level of the subdirectory are
    /// included in the archive; nested subdirectories are not.</remarks>
    /// <param name="zipFile">The ZIP archive to which the files will be added. Must not be null.</param>
    /// <param name="rootDirectory">The path to the root directory that contains the subdirectory to be archived. Must not be null or empty.</param>
    /// <param name="subdirectory">The name of the subdirectory within the root directory whose files will be added to the ZIP archive. Must not
    /// be null or empty.</param>
    private static void AddSubdirectoryToZip(ZipFile zipFile, string rootDirectory, string subdirectory)
    {
        var fullPath = Path.Combine(rootDirectory, subdirectory);
        if (Directory.Exists(fullPath))
        {
            var files = Directory.GetFiles(fullPath);
            foreach (var file in files)
            {
                var entryName = Path.Combine(subdirectory, Path.GetFileName(file));
                zipFile.Add(file, entryName);
            }
        }
    }

    /// <summary>
    /// Copies the contents of the 'Logs' directory from the updater to the specified destination path.
    /// </summary>
    /// <remarks>If the source directory does not exist, the method logs an informational message and does not
    /// throw an exception.</remarks>
    /// <param name="sourceLocation">The source path containing the directory structure. Must not be null or empty.</param>
    /// <param name="destinationPath">The destination path where the 'Logs' directory contents will be copied. Must not be null or empty.</param>
    private void CopyUpdaterLogsToLocation(string sourceLocation, string destinationPath)
    {
        try
        {
            // The updater logs are expected two levels above the data folder, in
            // PlayerUpdater\Logs. Only DirectoryNotFoundException is absorbed here; other errors
            // propagate.
            DirectoryCopyHelper.CopyDirectory(Path.Combine(new DirectoryInfo(sourceLocation).Parent?.Parent?.FullName, "PlayerUpdater", "Logs"),
                    Path.Combine(destinationPath, UpdaterLogs), _customLogger);
        }
        catch (DirectoryNotFoundException)
        {
            _customLogger.Log("Updater logs not found", Category.Info, Priority.Medium);
        }
    }
}

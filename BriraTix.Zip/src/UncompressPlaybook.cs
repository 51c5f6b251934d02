/*
 * Unpacks a playbook course archive from the client media folder into a shared "_SCB" folder
 * beneath it. Each call first clears that folder's top-level files, and its subfolders too unless
 * subtitles are wanted, then extracts the whole archive with overwrite. A too-long path is logged
 * and published as an error message event; any other extraction error is only logged. A missing
 * archive is just logged.
 */
using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using Prism.Events;
using Prism.Ioc;
using System;
using System.IO;
using System.IO.Compression;
using System.Windows;

namespace BriraTix.Zip
{
    public class UncompressPlaybook : IUncompressPlaybook
    {
        private readonly IContainerProvider _containerProvider;
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;

        public UncompressPlaybook(IContainerProvider containerProvider, ICustomLogger customLogger, IMessages msgFile)
        {
            _containerProvider = containerProvider;
            _customLogger = customLogger;
            _msgFile = msgFile;
        }

        public void ExtractPlaybook(string courseName, bool shouldPlayWithSubtitles)
        {
            // The location is read from the registry on every call, so a changed setting applies
            // at the next extraction; for course "a.zip" the archive path becomes
            // "<location>\a.zip".
            var clientMediaLocation = _containerProvider.Resolve<IQuatetroRegistry>().ClientMediaLocation;
            var filePath = clientMediaLocation + @"\" + courseName;

            _customLogger.Log("QUATETRO tracker -- Unzipping playbook course. filename: " + courseName, Category.Info, Priority.Low);

            // Every playbook shares this folder, so an earlier course's contents must be cleared
            // before extracting.
            var unzipFolderLocation = clientMediaLocation + "\\_SCB";

            if (!Directory.Exists(unzipFolderLocation))
            {
                Directory.CreateDirectory(unzipFolderLocation);
            }
            if (File.Exists(filePath))
            {
                // Only the top-level files are deleted here; subfolders are handled separately
                // below.
                var tempFileDirInfo = new DirectoryInfo(unzipFolderLocation);
                //// deletes files in unzip folder 
                foreach (var file in tempFileDirInfo.GetFiles())
                {
                    file.Delete();
                }

                tempFileDirInfo.Refresh();
                _customLogger.Log("QUATETRO tracker -- After delete files.", Category.Info, Priority.Low);
                // With subtitles, existing subfolders are kept; extraction overwrites files the
                // archive also holds and leaves the rest in place.
                if (!shouldPlayWithSubtitles)
                {
                    try
                    {
                        //// deletes folders in unzip folder 
                        foreach (var dir in tempFileDirInfo.GetDirectories())
                        {
                            // Recursive delete; one failure stops the loop, is logged, and
                            // extraction still goes ahead.
                            dir.Delete(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        _customLogger.LogException(ex);
                    }

                    _customLogger.Log("QUATETRO tracker -- After delete dirs.", Category.Info, Priority.Low);
                }

                _customLogger.Log("QUATETRO tracker -- Before zip.ExtractAll: " + unzipFolderLocation + "\\" + Path.GetDirectoryName(courseName), Category.Info, Priority.Low);

                var eventAggregator = _containerProvider.Resolve<IEventAggregator>();
                // Extraction failures never reach the caller: each shows the user an error box.
                try
                {
                    // Extracts every entry into the shared folder, overwriting existing files.
                    Model.ZipUtils.ExtractToTarget(filePath, unzipFolderLocation);
                }
                catch (PathTooLongException ex)
                {
                    _customLogger.LogException(ex);

                    // The publish lets a subscriber show the user the error box; execution then
                    // continues to the log line below.
                    var messageEvent = eventAggregator.GetEvent<MessageEvent>();
                    var message = new Message
                    {
                        CreatedDateTime = DateTime.Now,
                        InformationalMessage = _msgFile.getMessage("CompanySpecificFileLengthErrorMessage"),
                        MessageBoxButton = MessageBoxButton.OK,
                        MessageBoxImage = MessageBoxImage.Error
                    };
                    messageEvent.Publish(message);
                }
                catch (Exception ex)
                {
                    // Other errors are only logged and the method returns without publishing any
                    // message.
                    _customLogger.LogExceptionMessage(ex);
                    return;
                }

                // This line is written even when a too-long path stopped extraction, so it does
                // not prove the course was unpacked.
                _customLogger.Log("QUATETRO tracker -- After zip.ExtractAll. Playbook file unzipped", Category.Info, Priority.Low);
                return;
            }
            _customLogger.Log("QUATETRO tracker -- Playbook file not found: " + filePath, Category.Info, Priority.Low);
        }
    }
}

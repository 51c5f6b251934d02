/*
 * Unzips a creator file, named relative to ClientMediaLocation, into _CREATOR plus the directory
 * part of that name, after emptying _CREATOR. Debug log lines mark each stage so a failed run can
 * be located. Unlike the company command, this one has no outer try. Only the subfolder deletion
 * and the extraction are guarded, so a failing cast or file deletion leaves Execute as an
 * exception.
 */
using System;
using System.IO;
using BriraTix.Core.Interface;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Prism.Events;
using Prism.Ioc;
using BriraTix.Zip.Model;
using BriraTix.Core.Events;
using BriraTix.Core.Model;

namespace BriraTix.Zip
{
    public class UnCompressCreator : IUnCompressCreator, ICommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly IContainerProvider _containerProvider;

        public UnCompressCreator(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _customLogger = containerProvider.Resolve<ICustomLogger>();
            _msgFile = containerProvider.Resolve<IMessages>();
        }

        #region Command

        public bool CanExecute(object param)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object creatorName)
        {
            string filename = (string)creatorName;
            string mediaLocation =_containerProvider.Resolve<IQuatetroRegistry>().ClientMediaLocation;
            // With mediaLocation "M" and filename "A\\b.zip", this is "M\\A\\b.zip".
            string locationFilename = mediaLocation + "\\" + filename;
            _customLogger.Log("QUATETRO tracker -- Unzipping Creator. filename: " + filename, Category.Debug, Priority.Low);

            //need to extract into '_Creator' Folder.


            string creatorFolderLocation = mediaLocation + "\\_CREATOR";

            // The folder is created even when the creator file is missing.
            if (!Directory.Exists(creatorFolderLocation))
            {
                Directory.CreateDirectory(creatorFolderLocation);
            }

            if (File.Exists(locationFilename))
            {

                // Only _CREATOR itself is cleared, not just the subfolder the zip goes to, so all
                // other extracted creators are removed as well.
                DirectoryInfo di = new DirectoryInfo(creatorFolderLocation);

                foreach (FileInfo fi in di.GetFiles())
                {
                    // Unguarded: a file that cannot be deleted ends Execute with an exception
                    // before extraction.
                    fi.Delete();
                }
                di.Refresh();
                _customLogger.Log("QUATETRO tracker -- After delete files.", Category.Debug, Priority.Low);

                try
                {
                    // A subfolder that cannot be removed is logged, and extraction still goes
                    // ahead.
                    foreach (DirectoryInfo dir in di.GetDirectories())
                    {
                        dir.Delete(true);
                    }
                }
                catch (Exception e)
                {
                    _customLogger.LogException(e);
                }

                _customLogger.Log("QUATETRO tracker -- After delete dirs.", Category.Debug, Priority.Low);
                _customLogger.Log("QUATETRO tracker -- Before zip.ExtractAll: " + creatorFolderLocation + "\\" + Path.GetDirectoryName(filename), Category.Debug, Priority.Low);

                var eventAgg = _containerProvider.Resolve<IEventAggregator>();
                try
                {
                    // Continuing the example, the target is "M\\_CREATOR\\A", mirroring the zip's
                    // relative directory.
                    ZipUtils.ExtractToTarget(locationFilename, creatorFolderLocation + "\\" + Path.GetDirectoryName(filename));
                }
                catch (PathTooLongException pex)
                {
                    // After this handler, execution falls through, so the completion log line is
                    // still written.
                    _customLogger.LogException(pex);

                        MessageEvent msevent = eventAgg.GetEvent<MessageEvent>();

                        Message strMessage = new Message();
                        strMessage.CreatedDateTime = DateTime.Now;
                        strMessage.InformationalMessage = (_msgFile.getMessage("CompanySpecificFileLengthErrorMessage"));
                        strMessage.MessageBoxButton = MessageBoxButton.OK;
                        strMessage.MessageBoxImage = MessageBoxImage.Error;
                        msevent.Publish(strMessage);
                }
                catch (Exception exp)
                {
                    // Any other extraction failure is logged and shown to the user, and the
                    // completion log line below is not written.
                    _customLogger.LogExceptionMessage(exp);
                    return;
                }

                _customLogger.Log("QUATETRO tracker -- After zip.ExtractAll. Creator file unzipped", Category.Debug, Priority.Low);

            }
            else
            {
                // A missing file is only logged, and the user sees no message.
                _customLogger.Log("QUATETRO tracker -- Creator file not found: " + locationFilename, Category.Debug, Priority.Low);
            }

        }
        #endregion
    }
}

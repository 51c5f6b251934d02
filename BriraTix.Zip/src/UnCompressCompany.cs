/*
 * Replaces everything in the _CREATOR folder under ClientMediaLocation with the contents of a zip
 * whose full path is passed to Execute. The logger and message source are resolved once in the
 * constructor, while the registry and event aggregator are resolved on each call. A path-too-long
 * error during extraction becomes a user-facing MessageEvent. Every other exception is only
 * logged.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Interface;
using Microsoft.Win32;
using Prism.Events;
using Prism.Ioc;
using BriraTix.Zip.Model;
using BriraTix.Core.Model;
using BriraTix.Core.Events;

namespace BriraTix.Zip
{
    public class UnCompressCompany : IUnCompressCompany, ICommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly IContainerProvider _containerProvider;

        public UnCompressCompany(IContainerProvider containerProvider)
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

        public void Execute(object vm)
        {
            try
            {
                // A non-string argument throws InvalidCastException, which the outer catch logs; a
                // null passes, and File.Exists(null) is false.
                string filename = (string)vm;
                string companyFolderLocation =
                    _containerProvider.Resolve<IQuatetroRegistry>().ClientMediaLocation + "\\_CREATOR";

                // The folder is created even when the zip turns out to be missing.
                if (!Directory.Exists(companyFolderLocation))
                {
                    Directory.CreateDirectory(companyFolderLocation);
                }

                // Clearing happens only when the zip exists, so a missing zip leaves the previous
                // contents in place.
                if (File.Exists(filename))
                {
                    DirectoryInfo di = new DirectoryInfo(companyFolderLocation);

                    foreach (FileInfo fi in di.GetFiles())
                    {
                        fi.Delete();
                    }
                    di.Refresh();

                    foreach (DirectoryInfo dir in di.GetDirectories())
                    {
                        // Recursive delete removes each subfolder with everything inside it.
                        dir.Delete(true);
                    }

                    // Needed only by the path-too-long handler below.
                    var eventAgg = _containerProvider.Resolve<IEventAggregator>();

                    try
                    {
                        ZipUtils.ExtractToTarget(filename, companyFolderLocation);
                    }
                    catch (PathTooLongException pex)
                    {
                        // An over-long path is reported to the user through MessageEvent.
                        // Other extraction errors are logged and reported with their own message.
                        _customLogger.LogException(pex);

                        MessageEvent msevent = eventAgg.GetEvent<MessageEvent>();

                        Message strMessage = new Message();
                        strMessage.CreatedDateTime = DateTime.Now;
                        // The text comes from the message source under this key, so wording
                        // changes belong there.
                        strMessage.InformationalMessage = (_msgFile.getMessage("CompanySpecificFileLengthErrorMessage"));
                        strMessage.MessageBoxButton = MessageBoxButton.OK;
                        strMessage.MessageBoxImage = MessageBoxImage.Error;
                        msevent.Publish(strMessage);
                    }
                    catch (Exception exp)
                    {
                        _customLogger.LogExceptionMessage(exp);
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches anything outside the extraction try, such as the cast, folder creation
                // or the deletions.
                _containerProvider.Resolve<ICustomLogger>().LogException(exception);
            }
        }


        #endregion
    }
}

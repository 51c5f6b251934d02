/*
 * Backs the main shell window. On construction it turns off the screen saver, sleep mode and
 * auto-rotation, hooks the shell's Closing and Closed events, and shows messages published as
 * MessageEvent. On Closing, if updates are running or courses are selected for download, it asks
 * the user to confirm by publishing a MessageBoxEvent. The answer can cancel the close or stop the
 * updater. On Closed, it restores the system settings and uploads event logs. Errors from the
 * constructor's system changes and from both window handlers are logged, not thrown.
 */
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using Prism.Events;
using Prism.Ioc;
using System;
using System.ComponentModel;
using System.Linq;

namespace BriraTix.Shell.ViewModel
{
    public class ShellViewModel : ObservableObject, IShellViewModel
    {
        private readonly ICustomLogger _customLogger;
        private readonly IContainerProvider _containerProvider;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Resolved only when the shell closes, just before the upload.
        /// </summary>
        private IUploadEventLogs _uploadEventLogs;

        public ShellViewModel(IContainerProvider containerProvider, ICustomLogger customLogger, IEventAggregator eventAggregator)
        {
            _containerProvider = containerProvider;
            _customLogger = customLogger;
            _eventAggregator = eventAggregator;
            // Handlers are attached only if the main window is already a Shell at this point.
            // Otherwise closing brings no confirmation, settings restore or upload.
            if (System.Windows.Application.Current.MainWindow is Views.Shell objshell)
            {
                objshell.Closing += new CancelEventHandler(objshell_Closing);
                objshell.Closed += new EventHandler(objshell_Closed);
            }
            _eventAggregator.GetEvent<MessageEvent>().Subscribe(HandleMessages);

            // A failure here is logged, and construction continues with whatever settings were
            // already changed.
            try
            {
                SystemSettings.DisableScreenSaver();
                SystemSettings.DisableSleepMode();
                SystemSettings.DisableAutoRotate();
            }
            catch (Exception ex)
            {
                _customLogger.Log("Exception Occurred While Modifying System Setting.", Category.Info, Priority.High, GetType());
                _customLogger.LogException(ex);
            }

            // Gives WPFMessageBox the same container provider that this view model uses.
            WPFMessageBox.SetContainerProviderInstance(containerProvider);
        }

        private void objshell_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                IUpdaterTask updaterTask = _containerProvider.Resolve<IUpdaterTask>();
                // True when any course in the container's CoursesToDownload collection is flagged
                // for download. If resolving that collection throws, the catch logs the error and
                // the window closes without a prompt.
                bool isDownloadingACourse = _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IDbCourse>>("CoursesToDownload").Where(p => p.FileSelectedToDownload).Any();

                // With no running update and no selected download, the window closes with no
                // prompt.
                if (updaterTask.IsRunning || isDownloadingACourse)
                {
                    ConfirmExit(updaterTask, isDownloadingACourse, e);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Restores the three system settings disabled in the constructor, then uploads event logs.
        /// If a restore throws, the upload is skipped, because both share one try.
        /// </summary>
        private void objshell_Closed(object sender, EventArgs e)
        {
            try
            {
                SystemSettings.RestoreScreenSaver();
                SystemSettings.RestoreSleepMode();
                SystemSettings.RestoreAutoRotate();
                _uploadEventLogs = _containerProvider.Resolve<IUploadEventLogs>();
                _uploadEventLogs.Upload();
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Builds the confirmation text from the two conditions and publishes it as a
        /// MessageBoxEvent, with Exit mapped to Yes and Cancel to No. When IsRestart is the string
        /// Yes, no prompt is published and the close goes ahead.
        /// </summary>
        private void ConfirmExit(IUpdaterTask updaterTask, bool isDownloadingACourse, CancelEventArgs e)
        {
            IMessages message = _containerProvider.Resolve<IMessages>();
            IQuatetroConfig quatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();
            if (isDownloadingACourse || updaterTask.IsRunning)
            {
                if (quatetroConfig.IsRestart != "Yes")
                {
                    // The outer check ensures at least one condition holds, so exactly one of the
                    // three branches below appends its text. For example, a running update with no
                    // download adds UpdatesInProgressMessage.
                    string confirmMessage = message.getMessage("ExitConfirmationMessage") + Environment.NewLine;

                    if (isDownloadingACourse && updaterTask.IsRunning)
                    {
                        confirmMessage += message.getMessage("DownloadsAndUpdatesInProgressMessage");
                    }
                    else if (!isDownloadingACourse && updaterTask.IsRunning)
                    {
                        confirmMessage += message.getMessage("UpdatesInProgressMessage");
                    }
                    else if (isDownloadingACourse && !updaterTask.IsRunning)
                    {
                        confirmMessage += message.getMessage("CourseDownloadsWillBeStoppedMessage");
                    }

                    _eventAggregator.GetEvent<MessageBoxEvent>().Publish(new MessageBoxEventParameters()
                    {
                        WindowTitle = message.getMessage("Warning"),
                        MessageText = confirmMessage,
                        ButtonDefs = new System.Collections.Generic.Dictionary<string, CustomMessageBoxResult>()
                        {
                            {message.getMessage("Exit"), CustomMessageBoxResult.Yes},
                            {message.getMessage("Cancel"), CustomMessageBoxResult.No}
                        },
                        WindowIcon = CustomMessageBoxIcon.Question,
                        OnCompleteAction = (result) =>
                        {
                            try
                            {
                                // Only an explicit No cancels. A null result is treated like Exit,
                                // which also stops a running updater.
                                if (result != null && result == CustomMessageBoxResult.No)
                                {
                                    e.Cancel = true;
                                }
                                else if (updaterTask.IsRunning)
                                {
                                    updaterTask.Stop(-1);
                                }
                            }
                            catch (Exception ex)
                            {
                                _containerProvider.Resolve<ICustomLogger>().LogException(ex);
                            }
                        }
                    });
                }
            }

        }
        /// <summary>
        /// Shows each new message once as a WPF message box, taking the caption from its image:
        /// Error, Warning, Question, or else Information. The clicked result is published as a
        /// MessageReplyEvent. Messages no longer marked new are ignored.
        /// </summary>
        private void HandleMessages(IMessage message)
        {
            if (message.IsNew)
            {
                MessageReply messageReply = new MessageReply();
                string caption;
                switch (message.MessageBoxImage)
                {
                    case System.Windows.MessageBoxImage.Error:
                        caption = "Error";
                        break;
                    case System.Windows.MessageBoxImage.Warning:
                        caption = "Warning";
                        break;
                    case System.Windows.MessageBoxImage.Question:
                        caption = "Question";
                        break;
                    default:
                        caption = "Information";
                        break;
                }

                messageReply.MessageBoxResult = WPFMessageBox.Show(message.InformationalMessage, caption, message.MessageBoxButton, message.MessageBoxImage);
                _eventAggregator.GetEvent<MessageReplyEvent>().Publish(messageReply);
                message.IsNew = false; // Reset it so as to stop it looping forever.
            }
        }
    }
}

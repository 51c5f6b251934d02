/*
 * Handles the Answer step of the RF channel test. Given a RemoteTestRfChannelViewModel, it enables
 * Register and disables Answer when Answer was enabled. It then closes the register phase on the
 * view model's RemoteRfchannel and starts the serial question-and-answer period. Next it shows the
 * register-process title and message from RemoteTestRfChannelRegisterMessages, and after five
 * seconds sets AnswerkeyClickValue. The register command checks the IsAnswered flag set here to
 * decide whether to end that period. Any other parameter only briefly shows a wait cursor.
 */
using System;
using System.Threading;
using System.Windows.Input;

using Prism.Ioc;

using BriraTix.Core.Interface;
using BriraTix.Remotes.Model;
using BriraTix.Remotes.ViewModel;
using BriraTix.Core.Infrastructure;
using System.Windows;

namespace BriraTix.Remotes.Commands
{
    public class RemoteTestRfChannelAnswerCommand : IRemoteTestRfChannelAnswerCommand
    {
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Supplies the title and message text shown while the answer period runs. It is
        /// constructed here with the container rather than resolved.
        /// </summary>
        private readonly RemoteTestRfChannelRegisterMessages _rfRemoteChannel;
        private readonly ISerialClass _quatetroSerial;
        private ICustomLogger _customLogger;

        public RemoteTestRfChannelAnswerCommand(IContainerProvider containerProvider)
        {
            try
            {
                _containerProvider = containerProvider;
                _quatetroSerial = _containerProvider.Resolve<ISerialClass>();
                _rfRemoteChannel = new RemoteTestRfChannelRegisterMessages(_containerProvider);
                _customLogger = _containerProvider.Resolve<ICustomLogger>();
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                _customLogger?.LogException(ex);
            }
            
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object param)
        {
            return true;
        }

        public void Execute(object param)
        {
            // The logger is resolved again on each run, so the catch below can log even if the
            // constructor failed before assigning it.
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                RemoteTestRfChannelViewModel rfchannelviewmodel = null;

                var parm1 = param as RemoteTestRfChannelViewModel;
                if (parm1 != null)
                {
                    rfchannelviewmodel = parm1;
                    // The buttons are swapped only when Answer is currently enabled; otherwise
                    // their states are left as they are.
                    if (rfchannelviewmodel.IsAnsweredEnabled)
                    {
                        rfchannelviewmodel.IsRegisterEnabled = true;
                        rfchannelviewmodel.IsAnsweredEnabled = false;
                    }

                }

                // rfchannelviewmodel is non-null only when the parameter was the view model, so
                // this block runs exactly when the one above does.
                if (rfchannelviewmodel != null)
                {
                    var answermodel = rfchannelviewmodel;
                    answermodel.RemoteRfchannel.RegisterClose_Click();
                    answermodel.IsAnswered = true;
                    _quatetroSerial.StartQuestionAnswerPeriod();
                    answermodel.MessageTitles = _rfRemoteChannel.RemoteRegisterProcessTittle;
                    answermodel.DisplayData.Message = _rfRemoteChannel.RemoteRegisterProcess;

                    // Blocks the calling thread for five seconds under the wait cursor before
                    // AnswerkeyClickValue is set.
                    Thread.Sleep(5000);
                    answermodel.AnswerkeyClickValue = true;
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
            finally
            {
                // Clears the wait cursor on every path, including a thrown exception.
                if (Mouse.OverrideCursor != null) Mouse.OverrideCursor = null;
            }
        }
    }
}

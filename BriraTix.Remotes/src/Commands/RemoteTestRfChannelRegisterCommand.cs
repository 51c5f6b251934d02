/*
 * Handles the Register step of the RF channel test for a RemoteTestRfChannelViewModel parameter.
 * If an answer period is running, it ends that period through ISerialClass, waits five seconds,
 * clears IsAnswered and re-enables Answer before starting the register binding. Otherwise it
 * starts the binding directly. In both cases Register is then disabled and RegisterkeyClickValue
 * is set. Other parameters do nothing, and the wait cursor is cleared in finally.
 */
using Prism.Ioc;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Remotes.ViewModel;

namespace BriraTix.Remotes.Commands
{
    public class RemoteTestRfChannelRegisterCommand : IRemoteTestRfChannelRegisterCommand
    {
        private readonly IContainerProvider _containerProvider;
        private readonly ICustomLogger _customLogger;

        public RemoteTestRfChannelRegisterCommand(IContainerProvider containerProvider)
        {
            try
            {
                _containerProvider = containerProvider;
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
            try
            {
                var vm = param as RemoteTestRfChannelViewModel;
                if (vm != null)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    var answermodel = vm;

                    // IsAnswered is set true by the answer command after it starts the
                    // question-and-answer period. That makes this branch the one that closes the
                    // period.
                    if (answermodel.IsAnswered)
                    {
                        _containerProvider.Resolve<ISerialClass>().EndQuestionAnswerPeriod();
                        // The five-second pause falls between ending the period and starting the
                        // binding, and it blocks the calling thread.
                        Thread.Sleep(5000);

                        answermodel.IsAnswered = false;
                        answermodel.IsAnsweredEnabled = true;
                        answermodel.RemoteRfchannel.RegisterStartBinding();
                    }
                    else
                    {
                        answermodel.RemoteRfchannel.RegisterStartBinding();
                    }

                    // This undoes the answer command's enabling of Register, so a second click has
                    // to wait until Answer runs again.
                    if (answermodel.IsRegisterEnabled)
                        answermodel.IsRegisterEnabled = false;

                    answermodel.RegisterkeyClickValue = true;
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
            finally
            {
                if (Mouse.OverrideCursor != null) Mouse.OverrideCursor = null;
            }
        }
    }
}

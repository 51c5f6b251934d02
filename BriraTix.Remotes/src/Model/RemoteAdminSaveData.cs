/*
 * Writes remote admin settings from a view model into the configuration: the play mode first, then
 * the clicker RF channel. Only an IRemoteAdminUpdateViewModel is handled, and any other object
 * passes through both switches with nothing saved. Changing the play mode while enrolled users
 * exist asks for confirmation, and answering No ends the whole save. A new channel is sent to the
 * base station as two hex digits before it is stored. The wait cursor stays on throughout and is
 * cleared in the finally block; exceptions are logged.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Remotes.Model;

public class RemoteAdminSaveData
{
    private IConnectionModel _connectionobj;
    private ICustomLogger _customLogger;


    public void SaveData(object vm, IQuatetroConfig sisConfig, IContainerProvider containerProvider)
    {
        // Resolved before the try block so the catch handler can use it.
        _customLogger = containerProvider.Resolve<ICustomLogger>();


        try
        {
            Mouse.OverrideCursor = Cursors.Wait;
            _connectionobj = containerProvider.Resolve<IConnectionModel>();

            switch (vm)
            {
                case IRemoteAdminUpdateViewModel:
                {
                    var appState = containerProvider.Resolve<IAppState>();
                    var tempplaymode = ((IRemoteAdminUpdateViewModel)vm).RemoteInputModeSelectedValue;
                    // The question is only asked when the mode really changes (compared ignoring
                    // case) and the enrolled list is not empty.
                    if (!string.Equals(appState.PlayMode, tempplaymode, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var tempobservablecollectionintoggle =
                            containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList");
                        if (tempobservablecollectionintoggle.Count != 0)
                        {
                            Mouse.OverrideCursor = null;
                            var result = WPFMessageBox.Show(
                                containerProvider.Resolve<IMessages>().getMessage("UserClearEnrolledUser"),
                                "Question", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.No)
                            {
                                // This exits before either config value is written; the finally
                                // block still resets the cursor.
                                return;
                            }

                            Mouse.OverrideCursor = Cursors.Wait;
                        }
                    }

                    sisConfig.UpdateConfigValue("//training_module//play_mode", tempplaymode);
                    break;
                }
            }

            switch (vm)
            {
                case IRemoteAdminUpdateViewModel:
                    var remoteRfChannel = ((IRemoteAdminUpdateViewModel)vm).RemoteRfChannelSelectedValue;
                    // An unchanged channel returns here, but the play mode has already been saved
                    // above.
                    if (sisConfig.getConfigValue("//training_module//clicker_rfchannel") == remoteRfChannel)
                    {
                        return;
                    }

                    // With no base-station MAC ID, the hardware is not told about the change, but
                    // the new channel is still written to config.
                    if (!string.IsNullOrEmpty(_connectionobj.SerialObject.BS_MacID))
                    {
                        // The value is sent as lowercase hex padded to two characters; for example
                        // "11" becomes 11, then "b", then "0b".
                        _connectionobj.SerialObject.RF_BaseStation_SetChannel(_connectionobj.SerialObject.BS_MacID,
                            Convert.ToString(Convert.ToInt64(remoteRfChannel), 16).PadLeft(2, '0'));
                        // Blocks the calling thread for 15 seconds before the channel is recorded.
                        Thread.Sleep(15000);
                    }

                    sisConfig.UpdateConfigValue("//training_module//clicker_rfchannel", remoteRfChannel);
                    break;
            }
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);
        }
        finally
        {
            if (Mouse.OverrideCursor != null)
            {
                Mouse.OverrideCursor = null;
            }
        }
    }
}

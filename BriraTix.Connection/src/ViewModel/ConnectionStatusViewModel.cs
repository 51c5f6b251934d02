/*
 * Exposes the connection status to the view and checks the base-station version whenever that
 * status is read. The constructor resolves the connection model, a serial object, logger and
 * messages, and turns each ConnectionStatusChanged into a PropertyChanged for Status so bindings
 * read it again. Each read of Status while connected logs the base-station ID and version and, if
 * the version is not one of the accepted ones, shows an error and closes the main window.
 */
namespace BriraTix.Connection.ViewModel
{
    using System;
    using Core.Infrastructure;
    using Core.Interface;
    using Prism.Ioc;
    using System.Windows;

    public class ConnectionStatusViewModel : ViewModelBase, IConnectionStatusViewModel
    {
        private readonly IConnectionModel _connectionobj;
        private readonly ICustomLogger _customLogger;
        private readonly ISerialClass _serialClassBaseStation;
        private readonly IMessages _quatetroMsgFile;

        public ConnectionStatusViewModel(IConnectionStatusView view, IContainerProvider containerProvider) :
            base(view)
        {
            try
            {
                var containerObject = containerProvider;
                _connectionobj = containerObject.Resolve<IConnectionModel>();
                _connectionobj.ConnectionStatusChanged += (s, e) => this.RaisePropertyChanged(() => Status);

                _serialClassBaseStation = containerObject.Resolve<ISerialClass>();
                _customLogger = containerObject.Resolve<ICustomLogger>();
                _quatetroMsgFile = containerObject.Resolve<IMessages>();
            }
            catch (Exception exception)
            {
                _customLogger.LogExceptionMessage(exception);
            }
        }

        public bool Status
        {
            get
            {
                try
                {
                    // The version comes from the separately resolved serial object, while the
                    // open-port check below uses the model's current SerialObject.
                    var bsVersion = _serialClassBaseStation.BS_Version;

                    // A null or empty version skips the check entirely and just returns the
                    // model's status.
                    if (_connectionobj.IsConnected && _connectionobj.SerialObject.IsCOMPortOpen && !string.IsNullOrEmpty(bsVersion))
                    {
                        bsVersion = bsVersion.ToUpper();
                        _customLogger.Log(
                            "BS ID: " +
                            _serialClassBaseStation.BS_MacID.ToUpper() +
                            " BS:Ver: " + bsVersion, Category.Info, Priority.Low);

                        // The version is compared upper-cased, so "5a29" matches "5A29"; any value
                        // outside the listed cases shows the warning and closes the main window.
                        switch (bsVersion)
                        {
                            case "5A29":
                            case "5A33":
                            case "5A46":
                            case "5A48":
                            case "5A49":
                            case "5A4A":
                                break;
                            default:
                                WPFMessageBox.Show(_quatetroMsgFile.getMessage("BaseStationErrorMessage"), "Warning",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                                System.Windows.Application.Current.MainWindow.Close();
                                break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    _customLogger.LogExceptionMessage(exception);
                }

                // Returned even after a logged exception, so a failed version check still reports
                // the model's connection state.
                return _connectionobj.IsConnected;
            }
        }
    }
}

/*
 * Loads the RF remote codes and exposes them as a WPF collection view. The constructor runs
 * InitializeProcess, which takes the directory from the registry's DataLocation and joins it with
 * the fixed file name RF_CODES.txt. It loads that file through a resolved ICodesFile, builds the
 * default ListCollectionView over its RL list, and powers off all remotes when connected.
 * GetRemotes then publishes that view as Remotes and its current item as CurrentRemote. Any
 * failure is logged and leaves the model partly set up. RemoteTestRfChannelRegisterMessages
 * separately assembles the localized texts for the binding and RF channel test screens.
 */
using Prism.Ioc;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Data;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;


namespace BriraTix.Remotes.Model
{
    public class RemotesModel : IRemotesModel
    {
        #region Fields
        private readonly IContainerProvider _container;
        private string _codeFileDirectory;
        private string _codeFileName;

        #endregion

        #region Constructor (-ves)
        /// <summary>
        /// GetRemotes depends on the view built by InitializeProcess; if InitializeProcess throws,
        /// GetRemotes is skipped and Remotes stays null.
        /// </summary>
        public RemotesModel(IContainerProvider containerProvider)
            : base()
        {
            try
            {
                _container = containerProvider;
                InitializeProcess();
                GetRemotes();
            }
            catch (Exception ex)
            {
                _container.Resolve<ICustomLogger>().Log("There was a problem getting remotes, please verify Remote settings", Category.Exception, Priority.Low);
                _container.Resolve<ICustomLogger>().LogException(ex);
            }

        }


        #endregion

        public ICodesFile CodeFileObject
        {
            get;
            set;
        }

        /// <summary>
        /// Set by ReadRemotesFile and copied into Remotes by GetRemotes, so both point at the same
        /// view.
        /// </summary>
        public ListCollectionView RemoteCollectionView;

        public ListCollectionView Remotes { get; set; }
        public Core.Infrastructure.Remote CurrentRemote { get; set; }

        private void GetRemotes()
        {
            Remotes = RemoteCollectionView;
            // Normally the first remote; null when the list is empty or the current item is not a
            // Remote.
            CurrentRemote = Remotes.CurrentItem as Core.Infrastructure.Remote;
        }

        public void InitializeProcess()
        {
            GetCodeFileLocationFiles();
            ReadRemotesFile();
            PowerOffRemotes();
        }


        private void ReadRemotesFile()
        {
            CodeFileObject = _container.Resolve<ICodesFile>();
            CodeFileObject.CodesFile(Path.Combine(_codeFileDirectory, _codeFileName), _container);

            // GetDefaultView returns the one view WPF shares for this RL collection; the as-cast
            // gives null if that view is not a ListCollectionView.
            RemoteCollectionView = CollectionViewSource.GetDefaultView(CodeFileObject.RL) as ListCollectionView;
        }

        private void PowerOffRemotes()
        {
            var objConnection = _container.Resolve<IConnectionModel>();
            var serialobj = _container.Resolve<ISerialClass>();
            // Power-off is sent only when the connection model reports a connection; otherwise the
            // step is skipped silently.
            if (objConnection.IsConnected)
                serialobj.PowerOffAllRemotes();
        }


        private void GetCodeFileLocationFiles()
        {
            var _quatetroRegistryObj = _container.Resolve<IQuatetroRegistry>();
            _codeFileDirectory = _quatetroRegistryObj.DataLocation;
            _codeFileName = "RF_CODES.txt";

        }
    }


    /// <summary>
    /// Each field is filled once in the constructor from message keys. The multi-line texts join
    /// keys with "\n", with "\n\n" between test steps to leave a blank line.
    /// </summary>
    public class RemoteTestRfChannelRegisterMessages : IRemoteTestRfChannelRegisterMessages
    {
        #region Fields

        public string Default;
        public string DefaultTitle;
        public string RegisterRemote;
        public string RegisterRemoteTitle;
        public string RemoteRegisterCompleted;
        public string RemoteRegisterProcess;
        public string RemoteRegisterProcessTittle;

        #endregion

        public RemoteTestRfChannelRegisterMessages(IContainerProvider containerProvider)
        {
            var objmessage = containerProvider.Resolve<IMessages>();
            DefaultTitle = objmessage.getMessage("SetupToolIntro");
            Default = objmessage.getMessage("IntroductionDescription1") + "\n" + objmessage.getMessage("IntroductionDescription2")
                      + "\n" + objmessage.getMessage("IntroductionCheck");
            RegisterRemoteTitle = objmessage.getMessage("ActivateRemotes");
            RegisterRemote = objmessage.getMessage("StepsToActivateRemotes") + "\n" + objmessage.getMessage("BindStep1") + "\n" +
                             objmessage.getMessage("BindStep2") + "\n" + objmessage.getMessage("BindStep3") + "\n" +
                             objmessage.getMessage("BindStep4");
            RemoteRegisterProcessTittle = objmessage.getMessage("TestRFChannel");
            RemoteRegisterProcess = objmessage.getMessage("RFChannelTest") + "\n" + objmessage.getMessage("RFChannelTestStep1") + "\n\n" +
                              objmessage.getMessage("RFChannelTestStep2") + "\n" + objmessage.getMessage("RFChannelTestStep2Description") + "\n\n" +
                              objmessage.getMessage("RFChannelTestStep3") + "\n" + objmessage.getMessage("RFChannelTestStep4") + "\n";
            RemoteRegisterCompleted = objmessage.getMessage("RemoteRfChannelRegisterMessageSuccessfull");
        }
    }
}

/*
 * Backs a panel for saving a playlist. It holds the name to save and a status message fed by
 * UpdateStringEvent, and exposes save and close commands that are resolved from the container when
 * first read. Reading either command clears the message first, and reading the message sets focus,
 * so each binding refresh of a command wipes the status text.
 */
using System;
using System.Windows.Input;
using BriraTix.Core.Interface;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using Prism.Events;
using Prism.Ioc;
namespace BriraTix.Course.ViewModel
{
    public class SavePlaylistViewModel : ObservableObject , ISavePlaylistViewModel
    {
        private readonly IMessages _msgFile;
        private readonly IContainerProvider _containerProvider;
        private ICloseControlPanelCommand _closeViewCommand;
        private string _msg;
        private ISavePlaylistCommand _savePlaylistCommand;
        private string _newPlaylistName;
        private bool _isFocused;
        public SavePlaylistViewModel(IContainerProvider containerProvider , IEventAggregator eventAggregator)
        {
            _containerProvider = containerProvider;
            _msgFile = Resolve<IMessages>(_containerProvider);
            eventAggregator.GetEvent<UpdateStringEvent>().Subscribe(p => Msgs = p);
        }
        public string Msgs
        {
            get
            {
                // Each read sets IsFocused to true and raises its notification, even when it is
                // already true.
                IsFocused = true;
                return _msg;
            }
            set
            {
                _msg = value;
                RaisePropertyChanged("Msgs");
            }
        }

        
        /// <summary>
        /// Exposes _newPlaylistName under the name SavePlaylistName; it starts as null, not empty.
        /// </summary>
        public string SavePlaylistName
        {
            get
            {
                return _newPlaylistName;
            }
            set
            {
                _newPlaylistName = value;
                RaisePropertyChanged("SavePlaylistName");
            }
        }
        public bool IsFocused
        {
            get { return _isFocused; }
            set { _isFocused = false; _isFocused = value; RaisePropertyChanged("IsFocused"); }
        }

        #region Icommand
        public ICommand SavePlaylistCommand
        {
            get
            {
                // Every read of this property blanks Msgs and raises its notification before
                // returning the command, so re-evaluating the binding clears any status shown.
                Msgs = String.Empty;
                return _savePlaylistCommand ??= Resolve<ISavePlaylistCommand>(_containerProvider);      
            }

        }
        public ICommand CloseViewCommand
        {
            get
            {
                Msgs = String.Empty;
                // Resolved on first read, then the cached instance is reused.
                return _closeViewCommand??=Resolve<ICloseControlPanelCommand>(_containerProvider);
            }

        }         
        #endregion
    }
}

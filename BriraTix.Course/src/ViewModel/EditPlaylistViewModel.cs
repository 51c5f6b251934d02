/*
 * Backs a panel for renaming or copying a playlist. It holds the selected playlist's name and a
 * separate editable new name, looks up its titles by key from the resolved message source, and
 * exposes close, copy and rename commands that are resolved from the container when first read.
 * Status text comes in through UpdateStringEvent from other code. Reading that text also sets
 * focus, so a view bound to both shows the message and takes focus together.
 */
using System;
using System.Windows.Input;
using BriraTix.Core.Interface;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
namespace BriraTix.Course.ViewModel
{
    public class EditPlaylistViewModel : ObservableObject , IEditPlaylistViewModel
    {
        private readonly IMessages _msgFile;
        private ICloseControlPanelCommand _closeViewCommand;
        private ICopyPlaylistCommand _copyPlaylistCommand;
        private string _msg;
        private string _selectedPlaylistName="";
        private string _newPlaylistName="";
        private IRenamePlaylistCommand _renamePlaylistCommand;
        private readonly IContainerProvider _containerProvider;
        private ITreeItem _selectedPlaylistTree;
        private bool _isFocused;
        public EditPlaylistViewModel(IContainerProvider containerProvider , IEventAggregator eventAggregator)
        {
            _containerProvider = containerProvider;
            _msgFile = Resolve<IMessages>(_containerProvider);
            // Each published UpdateStringEvent payload replaces Msgs and raises its change
            // notification.
            eventAggregator.GetEvent<UpdateStringEvent>().Subscribe(p=>Msgs=p);
        }
        public string Msgs
        {
            get
            {
                // Every read has a side effect: it sets IsFocused to true and raises that
                // notification, so each binding refresh of Msgs pushes focus again.
                IsFocused = true;
                return _msg;
            }
            set
            {
                _msg = value;
                RaisePropertyChanged("Msgs");
            }
        }
        public string RenamePlaylistTitle
        {
            get
            {
                return _msgFile.getMessage("RenamePlaylist");
            }
        }
        public string CopyPlaylistTitle
        {
            get
            {
                return _msgFile.getMessage("CopyPlaylist");
            }
        }

        public string SelectedPlaylistName
        {
            get
            {
                return _selectedPlaylistName;
            }
            set
            {
                // Setting the selected name also resets NewPlaylistName to the same value, so the
                // editable field starts from the current name. For example, selecting "A" after
                // typing "B" puts "A" back into NewPlaylistName.
                NewPlaylistName = value;
                _selectedPlaylistName = value;
                RaisePropertyChanged("SelectedPlaylistName");
            }
        }
        public string NewPlaylistName
        {
            get
            {
                return _newPlaylistName;
            }
            set
            {
                _newPlaylistName = value;
                RaisePropertyChanged("NewPlaylistName");
            }
        }
        public ITreeItem SelectedPlaylistTree
        {
            get
            {
                return _selectedPlaylistTree;
            }
            set
            {
                _selectedPlaylistTree = value;
                RaisePropertyChanged("SelectedPlaylistTree"); 
            }
        }
        public bool IsFocused
        {
            get { return _isFocused; }
            // The field is cleared and then overwritten, so only the last assignment counts. The
            // notification fires even when the value is unchanged, so setting true a second time
            // still raises IsFocused.
            set { _isFocused = false; _isFocused = value; RaisePropertyChanged("IsFocused"); }
        }

       

        #region Icommand
        /// <summary>
        /// Each command is resolved from the container on first access and cached in its field, so
        /// later reads return the same instance.
        /// </summary>
        public ICommand CloseViewCommand => _closeViewCommand??= Resolve<ICloseControlPanelCommand>(_containerProvider);
        public ICommand CopyPlaylistCommand => _copyPlaylistCommand??= Resolve<ICopyPlaylistCommand>(_containerProvider);
        public ICommand RenamePlaylistCommand => _renamePlaylistCommand??= Resolve<IRenamePlaylistCommand>(_containerProvider);         
        #endregion
     
    }
}

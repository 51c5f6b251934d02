/*
 * Holds the message, title and icon for the window that reports the outcome of a worksite update,
 * and offers a command that opens the manager settings view. SetIsSuccess stores the outcome and
 * calls RefreshSucessData, which picks the success or the error message, title and icon. Each
 * property setter raises PropertyChanged only when the value actually changes. The constructor
 * runs the same refresh with IsSuccess false, so a new instance shows the error texts until
 * SetIsSuccess(true) is called.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System;
using System.Runtime.CompilerServices;
using Prism.Ioc;
using System.Windows.Input;
using BriraTix.Core.Interface;

namespace BriraTix.EvviVan.ViewModel
{
    public class WorksiteSelectionResultViewModel: Core.Infrastructure.ObservableObject, IWorksiteSelectionResultViewModel, INotifyPropertyChanged
    {
        private readonly IMessages _sisMsg;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IContainerProvider _containerProvider;
        private IAlchemyManagerSettingsViewCommand _alchemyManagerSettingsViewCommand;
        private string _resultMainMsg;
        private string _title;
        private BitmapImage _windowIcon;
        /// <summary>
        /// Public field: assigning it directly does not refresh the texts, so use SetIsSuccess to
        /// keep the message, title and icon in step.
        /// </summary>
        public bool IsSuccess;

        public ICommand AlchemyManagerSettingsViewCommand
        {
            // Resolved from the container on first read and cached, so the command object is
            // created only when a binding reads it or ExecuteAlchemyManagerSettingsViewCommand
            // runs.
            get { return _alchemyManagerSettingsViewCommand ?? (_alchemyManagerSettingsViewCommand = _containerProvider.Resolve<IAlchemyManagerSettingsViewCommand>()); }
        }
        public string ResultMainMsg
        {
            get { return _resultMainMsg; }
            set
            {
                // Strings compare by value here, so setting the same text again raises no change.
                if (_resultMainMsg != value)
                {
                    _resultMainMsg = value;
                    OnPropertyChanged(nameof(ResultMainMsg));
                }
            }
        }
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }
        public BitmapImage WindowIcon
        {
            get { return _windowIcon; }
            set
            {
                if (_windowIcon != value)
                {
                    _windowIcon = value;
                    OnPropertyChanged(nameof(WindowIcon));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public WorksiteSelectionResultViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _sisMsg = containerProvider.Resolve<IMessages>();
            _sisConfig = containerProvider.Resolve<IQuatetroConfig>();
            IsSuccess = false;

            RefreshSucessData();
        }
        public void SetIsSuccess(bool success)
        {
            IsSuccess = success;

            RefreshSucessData();
        }
        public bool GetIsSuccess()
        {
            return IsSuccess;
        }
        public void RefreshSucessData()
        {
            if (IsSuccess == true)
            {
                ResultMainMsg = _sisMsg.getMessage("WorksiteUpdateSuccess");
                Title = _sisMsg.getMessage("Success");
                // Each refresh builds a new BitmapImage from the BriraTix.Shell resources. A
                // new reference never equals the old one, so WindowIcon always raises a change.
                WindowIcon = new BitmapImage(new Uri("pack://application:,,,/BriraTix.Shell;component/Images/Icons-48/check-48.png"));
            }
            else
            {
                ResultMainMsg = _sisMsg.getMessage("WorksiteUpdateError");
                Title = _sisMsg.getMessage("Error");
                WindowIcon = new BitmapImage(new Uri("pack://application:,,,/BriraTix.Shell;component/Images/Icons-48/P7_error-message-48.png"));
            }
        }
        public void ExecuteAlchemyManagerSettingsViewCommand()
        {
            // Goes through the property, so the command is resolved on the first call if no
            // binding has read it yet.
            AlchemyManagerSettingsViewCommand.Execute(null);
        }
    }
}

using System.Collections.Generic;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Facilitator.ViewModel
{
    /// <summary>
    /// Backs the facilitator admin screen. The setting is read from the config on first access and
    /// kept until saved.
    /// </summary>
    public class FacilitatorAdminUpdateViewModel : ObservableObject, IFacilitatorAdminUpdateViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IQuatetroConfig _quatetroConfig;
        private string _message = string.Empty;
        private bool? _isFacilitatorRequiredChecked;

        public FacilitatorAdminUpdateViewModel(IContainerProvider containerProvider, IQuatetroConfig quatetroConfig)
        {
            _containerProvider = containerProvider;
            _quatetroConfig = quatetroConfig;
        }

        public List<IFacilitatorRequiredValues> FacilitatorRequiredValues { get; } = new List<IFacilitatorRequiredValues>();

        /// <summary>
        /// Only the exact "yes" the screen writes counts as required, as the readers of the setting
        /// count it.
        /// </summary>
        public bool IsFacilitatorRequiredChecked
        {
            get => _isFacilitatorRequiredChecked ??= _quatetroConfig.getConfigValue("//training_module//facilitator_required") == "yes";
            set
            {
                _isFacilitatorRequiredChecked = value;
                RaisePropertyChanged(nameof(IsFacilitatorRequiredChecked));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public ICommand FacilitatorAdminSaveCommand => _containerProvider.Resolve<IFacilitatorAdminSaveCommand>();
        public ICommand FacilitatorAdminCloseCommand => _containerProvider.Resolve<IFacilitatorAdminCloseCommand>();
        public ICommand FacilitatorAdminUpdateViewControlPanelCommand => _containerProvider.Resolve<IFacilitatorAdminUpdateViewControlPanelCommand>();
    }
}

using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Ioc;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Base of the player's view models: change notification, a relabelling hook run when the
    /// language changes, and container resolution.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Without an argument the calling property's name is used.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Re-reads the view model's labels in the current language; the shell calls it for every
        /// view on LanguageChangedEvent.
        /// </summary>
        public void UpdateLabels()
        {
            GetLabels(true);
        }

        /// <summary>
        /// View models with localized labels override this; refreshView asks the view to re-read
        /// its bindings.
        /// </summary>
        protected virtual void GetLabels(bool refreshView = false)
        {
        }

        protected T Resolve<T>(IContainerProvider containerProvider)
        {
            return containerProvider.Resolve<T>();
        }
    }
}

/*
 * Bindable worksite entry with a selection flag and a name, implementing INotifyPropertyChanged
 * directly.
 */
using System.ComponentModel;

namespace BriraTix.EvviVan.Model
{
    public class WorkSiteItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _workSiteName;
        /// <summary>
        /// id is a public nullable field rather than a property, so it raises no change
        /// notification and WPF bindings do not read it.
        /// </summary>
        public int? id;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The equality check suppresses the notification when the same value is assigned
                // again. WorkSiteName follows the same rule.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        // Property for Worksite Name
        public string WorkSiteName
        {
            get { return _workSiteName; }
            set
            {
                if (_workSiteName != value)
                {
                    _workSiteName = value;
                    OnPropertyChanged(nameof(WorkSiteName));
                }
            }
        }

        // INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The method is virtual, so a subclass can observe every change. The null-conditional
        /// Invoke does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Bindable model for a menu group. Each setter stores its value and raises a change notification
 * named after the property through ObservableObject, so WPF bindings refresh.
 */
using System.Collections.ObjectModel;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.EvviVan.Model
{
    /// <summary>
    /// represent group header in  the category selection main menu 
    /// </summary>
    public class PlayListGroupItem : ObservableObject, IPlayListGroupItem
    {
        private bool _isInSelfService;

        private string _itemName;

        private ObservableCollection<IPlayListMenuCourseItem> _items;

        public string ItemName
        {
            get { return _itemName; }
            set
            {
                _itemName = value;
                // The notification is raised even when the new name equals the old one.
                RaisePropertyChanged("ItemName");
            }
        }

        public bool IsInSelfService
        {
            get { return _isInSelfService; }
            set
            {
                _isInSelfService = value;
                RaisePropertyChanged("IsInSelfService");
            }
        }

        public ObservableCollection<IPlayListMenuCourseItem> PlayListMenuCourseItems
        {
            // The getter creates an empty collection on first read, and again after null is
            // assigned, so readers never get null. Creating it this way raises no change
            // notification.
            get { return _items ?? (_items = new ObservableCollection<IPlayListMenuCourseItem>()); }
            set
            {
                _items = value;
                RaisePropertyChanged("PlayListMenuCourseItems");
            }
        }
    }
}

/*
 * Represents a named node in the course tree that holds course items and parent groups in two
 * collections created on first read. ItemName, IsInSelfService and LibraryEnrolled raise
 * PropertyChanged for binding; the other properties are plain values.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using BriraTix.Core.Interface;

namespace BriraTix.Course.Model
{
    public class TreeItem : INotifyPropertyChanged, ITreeItem
    {
        private ObservableCollection<IMenuCourseItem> _courseItems;

        private bool _isInSelfService;
        private string _itemName;

        private bool _libraryEnrolled;

        private ObservableCollection<IMenuParentItem> _parentItems;

        public TreeItem(string treeitemname)
        {
            ItemName = treeitemname;
            // IsPlaylist starts as the string Hidden and the end date as an empty string, so
            // neither reads as null.
            IsPlaylist = "Hidden";
            LearningPlanEndDate = string.Empty;
        }

        public string LearningPlanName { get; set; }
        public string LearningPlanEndDate { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public string ItemName
        {
            get => _itemName;
            set
            {
                _itemName = value;
                NotifyPropertyChanged("ItemName");
            }
        }

        public string IsPlaylist { get; set; }

        public bool IsInSelfService
        {
            get => _isInSelfService;
            set
            {
                _isInSelfService = value;
                NotifyPropertyChanged("IsInSelfService");
            }
        }

        public object ParentTreeNode { get; set; }

        public ObservableCollection<IMenuCourseItem> MenuCourseItems
        {
            // Created on the first read and never replaced, so every caller sees and edits the
            // same collection.
            get => _courseItems ?? (_courseItems = new ObservableCollection<IMenuCourseItem>());
        }

        public ObservableCollection<IMenuParentItem> MenuParentItems
        { 
            // Assigning null makes the next read create a fresh empty collection; assignment
            // raises no notification, so bound views are not told of a swap.
            get => _parentItems ?? (_parentItems = new ObservableCollection<IMenuParentItem>());
            set => _parentItems = value; 
        }
        

        public bool LibraryEnrolled
        {
            get => _libraryEnrolled;
            set
            {
                // Notifies only on an actual change, unlike ItemName and IsInSelfService, which
                // notify on every assignment.
                if (value != _libraryEnrolled)
                {
                    _libraryEnrolled = value;
                    NotifyPropertyChanged("LibraryEnrolled");
                }
            }
        }

        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}

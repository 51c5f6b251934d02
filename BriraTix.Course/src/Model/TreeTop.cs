/*
 * Represents the top node of the course tree, holding its children in an untyped collection so
 * nodes of different types can sit side by side.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using BriraTix.Core.Interface;

namespace BriraTix.Course.Model
{
    public class TreeTop : INotifyPropertyChanged, ITreeTop
    {
        private ObservableCollection<object> _treeItems;

        private bool _libraryEnrolled;

        public TreeTop(string treeitemname)
        {
            ItemName = treeitemname;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public string ItemName { get; set; }

        public object ParentTreeNode { get; set; }

        public ObservableCollection<object> TreeItems
        {
            // Created on the first read with no setter, so the same instance is kept for the
            // node's lifetime.
            get => _treeItems ?? (_treeItems = new ObservableCollection<object>());
        }

        public bool LibraryEnrolled
        {
            get => _libraryEnrolled;
            set
            {
                // Only an actual change is stored and announced; ItemName raises no notification.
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

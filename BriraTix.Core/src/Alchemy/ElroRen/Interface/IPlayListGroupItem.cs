/*
 * A named group of playlist course items with a self-service flag.
 */
using System.Collections.ObjectModel;

namespace BriraTix.Core.Interface
{
    public interface IPlayListGroupItem
    {
        string ItemName { get; set; }
        bool IsInSelfService { get; set; }
        ObservableCollection<IPlayListMenuCourseItem> PlayListMenuCourseItems { get; set; }
    }
}

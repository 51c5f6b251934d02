using System.Collections.ObjectModel;

namespace Alchemy.ElroRen.Interface
{
    /// <summary>
    /// Groups playlist course items under ItemName, with a flag for self-service use.
    /// </summary>
    public interface IPlayListGroupItem
    {
        string ItemName { get; set; }
        bool IsInSelfService { get; set; }
        ObservableCollection<IPlayListMenuCourseItem> PlayListMenuCourseItems { get; set; }
    }
}

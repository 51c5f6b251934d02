/*
 * View model contract holding a selected learning plan tree item, a collection of parent menu
 * items and an assignments flag.
 */
using System.Collections.ObjectModel;

namespace BriraTix.Core.Interface
{
    public interface ILpChildSelectorViewModel
    {
        ITreeItem SelectedLearningPlan { get; set; }
        ObservableCollection<IMenuParentItem> MultiChildCollection { get; set; }
        bool InAssignments { get; set; }
    }
}

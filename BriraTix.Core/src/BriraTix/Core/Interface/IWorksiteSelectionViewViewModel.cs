/*
 * Declares the list's filter, sort and save calls. The sort calls take a WPF Shapes Path for the
 * arrow, and OnSaveSelected returns a bool.
 */
using System.Windows.Shapes;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The worksite selection list.
    /// </summary>
    public interface IWorksiteSelectionViewViewModel
    {
        void FilterList(string searchText);
        void SortAscendSelected(Path arrowSortPath);
        void SetArrow(Path arrowSortPath);
        bool OnSaveSelected();
        void SetSaveSelected(bool value);
        void CheckAnyWorksiteSelected();
        void ExecuteWebsiteSelection();
    }
}

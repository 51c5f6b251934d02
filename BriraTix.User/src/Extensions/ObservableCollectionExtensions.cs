/*
 * Provides extension methods on ObservableCollection<IUserTreeItem>. One rebuilds the collection
 * in place with UserTreeItem entries first, sorted by ItemName. The other returns the index of the
 * first item whose name matches according to a caller-supplied comparer.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using System.Collections.ObjectModel;
using System.Linq;
using BriraTix.User.Model;

namespace BriraTix.User.Extensions
{
    public static class ObservableCollectionExtensions
    {
        public static void SortByUserTreeItemName(this ObservableCollection<IUserTreeItem> collection)
        {
            // Items of other types keep their relative order and are placed after all sorted
            // UserTreeItem entries.
            var nonItems = collection.Where(x => !(x is Model.UserTreeItem)).ToArray();

            var items = collection
                .Where(x => x is Model.UserTreeItem)
                .Cast<Model.UserTreeItem>()
                .OrderBy(x => x.ItemName)
                .Cast<IUserTreeItem>()
                .ToArray();

            // Clearing and refilling keeps the same collection instance rather than replacing it.
            collection.Clear();

            collection.AddRange(items.Concat(nonItems));
        }
        
        public static int FindUserTreeItem(this System.Collections.ObjectModel.ObservableCollection<BriraTix.Core.Interface.IUserTreeItem> collection, string nameToFind, System.Func<string, string, bool> comparer)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                var item = collection[i];

                if (item != null && comparer(item.ItemName, nameToFind))
                {
                    return i;
                }
            }

            // A miss returns Count rather than -1, so for three items with no match the result is
            // 3. Null items are skipped and never passed to the comparer.
            return collection.Count;
        }
    }
}

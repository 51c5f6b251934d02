using System;
using System.Collections.ObjectModel;
using BriraTix.Core.Interface;

namespace BriraTix.Course.Model
{
    /// <summary>
    /// Keeps a list of menu tree nodes in name order and finds nodes by name, without regard to case.
    /// </summary>
    public class MenuTree
    {
        /// <summary>
        /// Sorts the nodes in place by name, moving them so bound views follow.
        /// </summary>
        public void BubbleSort(ObservableCollection<object> list)
        {
            for (var pass = list.Count - 1; pass > 0; pass--)
            {
                for (var i = 0; i < pass; i++)
                {
                    if (Compare(NameOf(list[i]), NameOf(list[i + 1])) > 0)
                    {
                        list.Move(i + 1, i);
                    }
                }
            }
        }

        /// <summary>
        /// The index of the node with this name, or -1.
        /// </summary>
        public int FindName(string name, ObservableCollection<object> list)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (Compare(NameOf(list[i]), name) == 0)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The index before the first node whose name sorts after this name, so inserting there
        /// keeps a sorted list sorted.
        /// </summary>
        public int FindSpotInListToInsertNewName(string name, ObservableCollection<object> list)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (Compare(NameOf(list[i]), name) > 0)
                {
                    return i;
                }
            }

            return list.Count;
        }

        private static string NameOf(object node)
        {
            return (node as ITreeItem)?.ItemName ?? (node as ITreeTop)?.ItemName;
        }

        private static int Compare(string a, string b)
        {
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}

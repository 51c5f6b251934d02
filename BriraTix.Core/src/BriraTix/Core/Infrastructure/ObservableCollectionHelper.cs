using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Moves sequences into observable collections.
    /// </summary>
    public static class ObservableCollectionHelper
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        /// <summary>
        /// Adds the items one by one, so each raises its own change notification.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}

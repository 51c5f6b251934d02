using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// An ObservableCollection that may be changed from any thread: each change notification is
    /// passed to a listening view on that view's own dispatcher.
    /// </summary>
    public class MTObservableCollection<T> : ObservableCollection<T>
    {
        public MTObservableCollection()
        {
        }

        public MTObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handlers = CollectionChanged;
            if (handlers == null)
            {
                return;
            }

            using (BlockReentrancy())
            {
                foreach (NotifyCollectionChangedEventHandler handler in handlers.GetInvocationList())
                {
                    Notify(handler, e);
                }
            }
        }

        /// <summary>
        /// Apart from OnCollectionChanged, so that a collection nothing listens to needs no WPF
        /// assembly (the remote lists are read and written off WPF too).
        /// </summary>
        private void Notify(NotifyCollectionChangedEventHandler handler, NotifyCollectionChangedEventArgs e)
        {
            if (handler.Target is DispatcherObject dispatcherObject && !dispatcherObject.CheckAccess())
            {
                dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, handler, this, e);
            }
            else
            {
                handler(this, e);
            }
        }
    }
}
